/*
 * Plain data holders for a list definition: a CList carries an id, code and comment, and owns an
 * ordered collection of CListField column settings covering display, width, alignment, format,
 * sort order, editing and lookup members.
 */
using System;
using System.Collections.Generic;

namespace dorvevia.basic.List
{
    public class CList
    {
        public int Id { get; set; } = 0;
        public string Code { get; set; } = "";
        public string Comment { get; set; } = "";

        /// <summary>
        /// This is a public field, not a property, and it starts empty so callers can add columns
        /// without a null check.
        /// </summary>
        public List<CListField> Fields = new List<CListField>();
    }

    public class CListField
    {
        public string Name { get; set; } = "";
        public string Title { get; set; } = "";
        public UInt16 Width { get; set; } = 0;
        public bool IsView { get; set; } = false;
        public bool IsSystem { get; set; } = false;
        public string Align { get; set; } = "LM";
        public string Format { get; set; } = "";
        public UInt16 OrderBy { get; set; } = 0;
        public bool IsEditable { get; set; } = false;
        public string EditorCode { get; set; } = "";
        public string SqlCode { get; set; } = "";
        public string Parameter { get; set; } = "";
        public string DisplayMember { get; set; } = "";
        public string ValueMember { get; set; } = "";
    }
}
