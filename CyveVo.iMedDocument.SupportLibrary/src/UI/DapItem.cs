/*
 * Holds the descriptive data of a DAP entry: its ID and name, the category and specialty it
 * belongs to with their names, a description and a parent name. Every property is a plain get/set
 * over its field. IDs start at -1 and strings start empty rather than null. Formatting the item as
 * text gives its ParentName, not its Name.
 */
namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    public class DapItem
    {
        /// <summary>
        /// The three IDs start at -1 and the strings at "" until a caller assigns them, since the
        /// only constructor sets nothing.
        /// </summary>
        private int _dapId = -1;
        private string _name = string.Empty;
        private int _categoryId = -1;
        private string _categoryName = string.Empty;
        private int _specialtyId = -1;
        private string _specialtyName = string.Empty;
        private string _description = string.Empty;
        private string _parentName = string.Empty;

        public DapItem()
        {

        }

        public int DapId
        {
            get
            {
                return _dapId;
            }
            set
            {
                _dapId = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public int CategoryId
        {
            get
            {
                return _categoryId;
            }
            set
            {
                _categoryId = value;
            }
        }

        public string CategoryName
        {
            get
            {
                return _categoryName;
            }
            set
            {
                _categoryName = value;
            }
        }

        public int SpecialtyId
        {
            get
            {
                return _specialtyId;
            }
            set
            {
                _specialtyId = value;
            }
        }

        public string SpecialtyName
        {
            get
            {
                return _specialtyName;
            }
            set
            {
                _specialtyName = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public string ParentName
        {
            get
            {
                return _parentName;
            }
            set
            {
                _parentName = value;
            }
        }
        /// <summary>
        /// List controls and string formatting that fall back to ToString show the parent name, so
        /// items sharing a parent display the same text.
        /// </summary>
        public override string ToString()
        {
            return _parentName;
        }
    }
}
