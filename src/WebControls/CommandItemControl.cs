/*
 * Naming container for one data-bound item, keeping the bound object and its index for templates.
 */
using System.Web.UI;

namespace Telerik.Workflow.WebControls {
	[SupportsEventValidation]
	public class CommandItemControl : Control, IDataItemContainer, INamingContainer {
		private object dataItem;
		private int itemIndex;

        #region  Constructors

		public CommandItemControl() {

		}

		public CommandItemControl(int index) {
			itemIndex = index;
		}

        #endregion

        /// <summary>
        /// Reports DataItemIndex as the display index, so the two always match.
        /// </summary>
        int IDataItemContainer.DisplayIndex {
			get {
				return DataItemIndex;
			}
		}

		public object DataItem {
			get {
				return dataItem;
			}
			set {
				dataItem = value;
			}
		}

		public int DataItemIndex {
			get {
				return itemIndex;
			}
			set {
				itemIndex = value;
			}
		}

	}
}
