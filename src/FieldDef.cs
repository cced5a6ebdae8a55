/*
 * Describes one field for display: its name, caption, visibility, format, expression, decimals,
 * width and type. It is exposed to COM through a fixed Guid, has no behaviour beyond its
 * properties, and every value starts unset (null strings, false visibility) until assigned.
 */
using System;
using System.Runtime.InteropServices;

namespace SolnoMex
{
    [Guid("0a4ad282-dac8-490c-88e4-43bfed58632e"), ComVisible(true)]
    public class FieldDef
    {
        private string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        private string m_Caption;
        public string Caption
        {
            get { return m_Caption; }
            set { m_Caption = value; }
        }
        private bool m_bVisible;
        public bool Visible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; }
        }
        private string m_Format;
        public string Format
        {
            get { return m_Format; }
            set { m_Format = value; }
        }
        private string m_Expression;
        public string Expression
        {
            get { return m_Expression; }
            set { m_Expression = value; }
        }
        /// <summary>
        /// Decimals and Width are kept as strings, not numbers, so callers must convert them before
        /// using them in calculations.
        /// </summary>
        private string m_Decimals;
        public string Decimals
        {
            get { return m_Decimals; }
            set { m_Decimals = value; }
        }
        private string m_Width;
        public string Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }
        private string m_GetFieldType;
        public string GetFieldType
        {
            get { return m_GetFieldType; }
            set { m_GetFieldType = value; }
        }
        public FieldDef()
        {
        }
    }
}
