/*
 * A COM-visible tree node that holds six display strings and a list of child nodes, which are
 * created only through AddChild. The child list is not allocated until the first child is added,
 * and every reader checks it for null first. Children can be looked up by position, where an
 * out-of-range index or a node without children gives null. They can also be found by Key or Text,
 * where the first child whose value compares equal wins.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

namespace SolnoMex
{
    [Guid("00790e2d-d34b-4c66-aca8-2e879aba3b15")]
    [ComVisible(true)]
    public class TreeViewOject : ITreeViewObject
    {
        private string _relative;
        private string _relationship;
        private string _key;
        private string _text;
        private string _image;
        private string _selectedimage;
        /// <summary>
        /// Stays null until the first AddChild call, so a node without children holds no list at
        /// all.
        /// </summary>
        private List<TreeViewOject> _child;

        /// <summary>
        /// Starts every string field as empty rather than null and leaves the child list
        /// unallocated.
        /// </summary>
        public TreeViewOject()
        {
            _relative = "";
            _relationship = "";
            _key = "";
            _text = "";
            _image = "";
            _selectedimage = "";
        }
        /// <summary>
        /// Stores the arguments exactly as given; AddChild builds each child node through this
        /// constructor.
        /// </summary>
        public TreeViewOject(string strRelative, string strrelationship, string strkey, string strText, string strImage, string strSelectedimage)
        {
            _relative = strRelative;
            _relationship = strrelationship;
            _key = strkey;
            _text = strText;
            _image = strImage;
            _selectedimage = strSelectedimage;
        }
        /// <summary>
        /// Allocates the list on first use, then appends a new node built from the arguments.
        /// Duplicate keys or texts are kept, so lookups by key or text only ever return the
        /// earliest of them.
        /// </summary>
        public void AddChild(string strRelative, string strrelationship, string strkey, string strText, string strImage, string strSelectedimage)
        {
            if (_child == null)
            {
                _child = new List<TreeViewOject>();
            }
            _child.Add(new TreeViewOject(strRelative, strrelationship, strkey, strText, strImage, strSelectedimage));
        }
        public string Selectedimage
        {
            get
            {
                return _selectedimage;
            }
            set
            {
                _selectedimage = value;
            }
        }
        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }
        public string Relationship
        {
            get
            {
                return _relationship;
            }
            set
            {
                _relationship = value;
            }
        }
        public string Relative
        {
            get
            {
                return _relative;
            }
            set
            {
                _relative = value;
            }
        }
        /// <summary>
        /// Reports 0 rather than failing when no child has been added yet.
        /// </summary>
        public int GetChildCount()
        {
            if (_child != null)
            {
                return _child.Count();
            }
            return 0;
        }
        /// <summary>
        /// Returns null for a negative index, for an index at or past the count, or when there are
        /// no children. For example, with two children, index 1 gives the second child and index 2
        /// gives null.
        /// </summary>
        public TreeViewOject getChildAtIndex(int nIndex)
        {
            if ((_child != null) && nIndex >= 0 && nIndex < _child.Count())
            {
                return _child.ElementAt(nIndex);
            }
            return null;
        }
        /// <summary>
        /// Same bounds rule and result as getChildAtIndex.
        /// </summary>
        public TreeViewOject getChild(int nIndex)
        {
            if ((_child != null) && nIndex >= 0 && nIndex < _child.Count())
            {
                return _child.ElementAt(nIndex);
            }
            return null;
        }
        /// <summary>
        /// Walks the children in insertion order and returns the first whose Key compares equal to
        /// strWithKey under string CompareTo, which is culture-sensitive. Returns null if none
        /// matches or there are no children.
        /// </summary>
        public TreeViewOject getChild(string strWithKey)
        {
            if (_child != null)
            {
                for (int i = 0; i < _child.Count(); i++)
                {
                    if (_child.ElementAt(i).Key.CompareTo(strWithKey) == 0)
                    {
                        return _child.ElementAt(i);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same first-match search as getChild(string), but compares Text instead of Key.
        /// </summary>
        public TreeViewOject getChildWithText(string strWithText)
        {
            if (_child != null)
            {
                for (int i = 0; i < _child.Count(); i++)
                {
                    if (_child.ElementAt(i).Text.CompareTo(strWithText) == 0)
                    {
                        return _child.ElementAt(i);
                    }
                }
            }
            return null;
        }
    }
}
