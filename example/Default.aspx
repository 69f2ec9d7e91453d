<%@ Page Language="C#" Inherits="Example.DefaultPage" %>
<%@ Register Assembly="Telerik.Workflow" Namespace="Telerik.Workflow.WebControls" TagPrefix="wf" %>
<!DOCTYPE html>
<html>
<head>
    <title>Document approval</title>
    <style>.CmsButLeft { margin-right: 1em; }</style>
</head>
<body>
    <form id="Form" runat="server">
        <h1>Document approval</h1>
        <p>Approval status: <asp:Label ID="StatusLabel" runat="server" /></p>
        <p>State: <asp:Label ID="StateLabel" runat="server" /></p>
        <p>Menu: <wf:WorkflowMenu ID="CommandMenu" runat="server" /></p>
        <p>Actions: <wf:WorkflowActionCommnads ID="ActionCommands" runat="server" OnCommand="ActionCommands_Command" /></p>
        <p><asp:Button ID="NewDocument" runat="server" Text="New document" OnClick="NewDocument_Click" /></p>
    </form>
</body>
</html>
