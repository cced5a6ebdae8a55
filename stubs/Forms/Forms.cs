// Stand-in for the MSForms controls (Microsoft.Vbe.Interop.Forms): the text box the code writes its
// progress into and the combo box it fills with items, with only the members the code calls.
using System.Collections.Generic;

namespace Microsoft.Vbe.Interop.Forms
{
    public class TextBox
    {
        public string Text { get; set; } = "";
    }

    public class ComboBox
    {
        readonly List<object> items = new List<object>();

        public int ListCount => items.Count;

        public void Clear()
        {
            items.Clear();
        }

        public void AddItem(object pvargItem)
        {
            items.Add(pvargItem);
        }
    }
}
