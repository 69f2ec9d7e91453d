using System;
using System.Xml;
using System.Reflection;
using Nolics.ORMapper.Base;

namespace Telerik.Workflow
{
    public class XamlReader
    {
        /// <summary>
        /// This methot loads a workflow activity hierarchy from XML file and returns sequential
        /// activity as root of the hierarchy.
        /// </summary>
        /// <param name="xmlPath">path of XML file to be loaded.</param>
        /// <param name="tran">the transaction in which each activity is created.</param>
        /// <returns>root activity of hierarchy.</returns>
        public Activity LoadActivityHierarchy(String xmlPath, Transaction tran)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities named in the file are not loaded.
            doc.XmlResolver = null;
            doc.Load(xmlPath);

            XmlNode root = doc.DocumentElement;
            Assembly asm = Assembly.GetExecutingAssembly();
            // Element names must be exact, case-sensitive class names in the Telerik.Workflow
            // namespace of this assembly. Other assemblies are not searched.
            Type rootType = asm.GetType(String.Format("Telerik.Workflow.{0}", root.Name));
            if (rootType == null)
                throw new Exception(string.Format("Could not find type {0}", root.Name));
            if (!IsActivity(rootType))
                throw new TypeLoadException(string.Format("Type {0} is not an Activity type", rootType.Name));

            // The type needs a public parameterless constructor. Attributes on the root element
            // are never applied; only child elements go through AddParams.
            Activity rootObj = Activity.Load(rootType, null, tran);
            CreateHirarchy(rootObj, root);
            
            return rootObj;
        }

        /// <summary>
        /// Assistant method that creates a hierarchy of activities 
        /// from an XML file
        /// </summary>
        /// <param name="parentAct">parent Activity</param>
        /// <param name="parentNode">parent node from xml file</param>
        private void CreateHirarchy(Activity parentAct, XmlNode parentNode)
        {
            Assembly asm = Assembly.GetExecutingAssembly();

            // ChildNodes also holds comments and text, whose names such as "#comment" match no
            // type. Below the root the file may contain only elements.
            foreach (XmlNode child in parentNode.ChildNodes)
            {
                Type type = asm.GetType(String.Format("Telerik.Workflow.{0}", child.Name));
                if (type == null)
                    throw new Exception(string.Format("Could not find type {0}", child.Name));
                if (!IsActivity(type))
                    throw new TypeLoadException(string.Format("Type {0} is not an Activity type", type.Name));

                // Properties are set before the activity is added to its parent, and each child is
                // attached before its own children are built.
                Activity obj = Activity.Load(type, null, parentAct.Transaction);
                AddParams(obj, child);
                parentAct.AddActivity(obj, obj.Name);
                CreateHirarchy(obj, child);
            }
        }

        /// <summary>
        /// Assist method that add parameters to an activity
        /// </summary>
        /// <param name="obj">Activity to be handled</param>
        /// <param name="node">The XML node from where to take the parameters</param>
        private void AddParams(object obj, XmlNode node)
        {
            foreach (XmlAttribute att in node.Attributes)
            {
                // The property lookup is public and case-sensitive, and an attribute with no
                // matching property aborts the whole load.
                PropertyInfo pi = obj.GetType().GetProperty(att.Name);
                if (pi == null)
                    throw new Exception(string.Format("Could not find property {0} in object of type {1}", att.Name, obj.GetType()));

                // Strings convert to primitive types using the current culture. Enum or nullable
                // properties throw InvalidCastException.
                pi.SetValue(obj, Convert.ChangeType(att.Value, pi.PropertyType), null);
            }
        }

        /// <summary>
        /// Check if a type is derived from Activity
        /// </summary>
        /// <param name="t">type to be checked</param>
        /// <returns><value>True</value> if <paramref>t</paramref> is derived from Activity,
        /// <value>False</value> otherwise</returns>
        private bool IsActivity(Type t)
        {
            // This walks the base classes, and Activity itself also counts.
            while (t != typeof(Object))
            {
                if (t == typeof(Activity))
                    return true;

                t = t.BaseType;
            }

            return false;
        }
    }
}
