/*
 * Wraps a ModelType for a combo box, showing the Description attribute text of the matching enum
 * field instead of the enum name.
 */
using Com.Norritor.Cake.CakeApp.Model;
using System.ComponentModel;
using System.Linq;

namespace Com.Norritor.Cake.CakeApp.UI.Controls {
    internal class ModelTypeComboBoxItem {
        private readonly string displayName;

        public ModelTypeComboBoxItem(ModelType modelType) {
            this.ModelType = modelType;
            // Single requires exactly one DescriptionAttribute on that field.
            DescriptionAttribute attribute = (DescriptionAttribute) typeof(ModelType).GetField(modelType.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false).Single();
            displayName = attribute.Description;
        }

        public ModelType ModelType { get; }

        public override string ToString() => displayName;
    }
}
