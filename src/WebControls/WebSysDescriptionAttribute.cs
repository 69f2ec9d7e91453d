/*
 * Description attribute built with a resource key; on first read, Description swaps that key for
 * the matching string from the Messages resources.
 */
using System;
using System.ComponentModel;

namespace Telerik.Workflow.WebControls {
    [AttributeUsage(AttributeTargets.All)]
    internal class WebSysDescriptionAttribute : DescriptionAttribute {

        private bool replaced;

        internal WebSysDescriptionAttribute(string key) : base(key) {
        }

        public override string Description {
            get {
                // The lookup runs once per attribute object, and later reads return the stored
                // result. That result is null if the key has no resource.
                if (!replaced) {
                    replaced = true;
                    DescriptionValue = Resources.Messages.ResourceManager.GetString(base.Description);
                }
                return base.Description;
            }
        }

        /// <summary>
        /// Returns DescriptionAttribute's type, so this attribute counts as the same kind as a
        /// plain DescriptionAttribute.
        /// </summary>
        public override object TypeId {
            get {
                return typeof(DescriptionAttribute);
            }
        }
    }
}
