/*
 * Holds the process-wide UI settings that the forms share: a default locale, layout spacing, a
 * date format, fonts, tab captions, colors and user messages, each grouped in a nested class of
 * public static members. Nothing here is per instance. Every value is read, and most are written,
 * through the type itself, so a change made anywhere is seen everywhere in the process. The
 * Messages class fills its English text in a static constructor. It also keeps two tables keyed by
 * locale id, which callers read with the Get methods and extend with the AddOrUpdate methods.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Drawing;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    /// <summary>
    /// system defaults is a centralized place to define constants, control
    /// lengths, sizes, ranges etc., rather than hard code them in forms, where
    /// changes to fonts or size will become quite difficult.
    /// </summary>
    /// <remarks>
    /// DR 23601 Set TextValueMinimumCharsForComplete to 1.
    /// 
    /// 
    /// 03/10/2011 - DR 23251 changing default printing font size to 10pt.
    /// 03/11/2011 - DR 23258 Added SignatureTimestampFormat to DateFormats
    ///              class
    /// </remarks>
    public class SystemDefaults
    {
        #region Locale Defaults
        /// <summary>
        /// Holds a single static int that is not readonly, so any code can reassign it at run time
        /// and every later reader sees the new value.
        /// </summary>
        public class Locale
        {
            public static int DefaultForUnlocalizedDocuments = 1;  //Locale 1 for English
        }
        #endregion

        #region Controls

        /// <summary>
        /// These values are plain static fields rather than constants, so they are read at run time
        /// and any caller can change them; code that copies a value into its own state will not see
        /// later changes.
        /// </summary>
        public class Controls
        {
            /// <summary>
            /// A writable static that starts at 1; readers get whatever value was last assigned,
            /// not a compile-time constant.
            /// </summary>
            public static int TextValueMinimumCharsForComplete = 1; // DR 23601

            public class Spacing
            {
                public static int FrameTop = 0;
                public static int SpaceBetweenControls = 4;
                public static int BorderPad = 4;
                public static int LeftOffset = 4;
                /// <summary>
                /// Kept as a plain number, 1000; nothing in this class clamps the other spacing
                /// values against it.
                /// </summary>
                public static int MaximumWidth = 1000;
                /// <summary>
                /// Stored as 8 rather than computed from BorderPad, so changing BorderPad from 4 to
                /// 5 leaves DoubleBorderPad at 8 unless it is changed as well.
                /// </summary>
                public static int DoubleBorderPad = 8;

                public static int TextAreaNumberOfLines = 4;

                // if select list contains more than this number of items, user must
                // scroll through them
                public static int SelectListMaxDisplayLines = 6;

                // icon size for option button control. Perhaps should be in
                // respective control file
                public static int OptionButtonIconSize = 10;
                public static int OptionButtonHeightOffset = 2;
            }
        }
        #endregion

        #region Date Formats

        /// <summary>
        /// Holds a custom DateTime format string for use with ToString or String.Format. It quotes
        /// "at" so those letters print literally, because an unquoted 't' would be read as the
        /// AM/PM designator. MMMM gives the full month name in the current culture, dd gives a
        /// two-digit day and HH gives a 24-hour clock, so 2:05:09 PM prints as 14:05:09.
        /// </summary>
        public class DateFormats
        {
            ///<summary>
            /// 03/09/2011 DR 23258 Added SignatureTimestampFormat
            /// </summary>
            public static string SignatureTimestampFormat = "MMMM dd, yyyy \"at\" HH:mm:ss";
        }
        #endregion

        #region Fonts

        /// <summary>
        /// Each public property wraps one private static Font field, and no setter checks its
        /// value, so assigning a new Font or null replaces it for every later reader in the
        /// process. The private fields are built by static initializers, which run once before
        /// Fonts is first used.
        /// </summary>
        public class Fonts
        {
            // Here are our system font definitions. The font size can be changed
            // here, and this should take care of the review of the software
            public static Font Text { get { return _textFont; } set { _textFont = value; } }
            public static Font Prompt { get { return _promptFont; } set { _promptFont = value; } }
            public static Font TabSelected { get { return _tabSelectedFont; } set { _tabSelectedFont = value; } }
            public static Font UnselectedTab { get { return _unselectedTabFont; } set { _unselectedTabFont = value; } }
            public static Font FieldNameFont { get { return _fieldNameFont; } set { _fieldNameFont = value; } }

            public static Font CaptureTabSelected { get { return _captureTabSelectedFont; } set { _captureTabSelectedFont = value; } }
            public static Font CaptureTabUnselectedTab { get { return _captureTabUnselectedTabFont; } set { _captureTabUnselectedTabFont = value; } }
            public static Font ButtonText { get { return _buttonTextFont; } set { _buttonTextFont = value; } }
            public static Font RequiredLabelFont { get { return _requiredFieldFont; } set { _requiredFieldFont = value; } }

            /// <summary>
            /// Uses a fixed-pitch face at 10 points, so the characters of printed lists line up in
            /// columns.
            /// </summary>
            public static Font ListPrintFont { get { return _listPrintFont; } set { _listPrintFont = value; } }

            #region private members
            private static Font _textFont = new Font("Verdana", 11, GraphicsUnit.Point);      //Form Prompt Font
            private static Font _promptFont = new Font("Verdana", 12, FontStyle.Bold, GraphicsUnit.Point);     //Form Label Font
            private static Font _requiredFieldFont = new Font("Arial Rounded MT Bold", 10, GraphicsUnit.Point);      //Red required field font
            private static Font _fieldNameFont = new Font("Verdana", 14, FontStyle.Bold, GraphicsUnit.Point);//Form Field Name Font
            /// <summary>
            /// These fonts are built without a GraphicsUnit argument, so they take the point unit
            /// that System.Drawing uses by default; 8 here means 8 pt, the same as the fonts that
            /// state the unit.
            /// </summary>
            private static Font _tabSelectedFont = new Font(new FontFamily("Verdana"), 8, FontStyle.Bold);
            private static Font _unselectedTabFont = new Font(new FontFamily("Verdana"), 8, GraphicsUnit.Point);
            private static Font _captureTabSelectedFont = new Font(new FontFamily("Verdana"), 8, FontStyle.Bold, GraphicsUnit.Point);
            private static Font _captureTabUnselectedTabFont = new Font(new FontFamily("Verdana"), 8, GraphicsUnit.Point);
            private static Font _buttonTextFont = new Font(new FontFamily("Verdana"), 8, GraphicsUnit.Point);
            private static Font _listPrintFont = new Font("Courier New", 10, GraphicsUnit.Point);
            #endregion
        }
        #endregion

        #region Text

        /// <summary>
        /// Holds the tab captions shown to the user; as writable statics they can be replaced at
        /// run time.
        /// </summary>
        public class Text
        {
            public static string CaptureDeviceTab = "Pen Signature";
            public static string ESignatureTab = "Electronic Signature";
        }
        #endregion

        #region Colors

        /// <summary>
        /// BackColor is writable, while DefaultBackColor holds the same gray (224, 224, 224) as a
        /// readonly value, so code can assign BackColor and later restore it from DefaultBackColor.
        /// </summary>
        public class Colors
        {
            public static Color BackColor = Color.FromArgb(224, 224, 224);
            public static readonly Color DefaultBackColor = Color.FromArgb(224, 224, 224);
            /// <summary>
            /// The required-field colors are readonly, so unlike BackColor they cannot be
            /// reassigned.
            /// </summary>
            public static readonly Color RequiredFieldColor = Color.Red;
            public static readonly Color RequiredFieldCompleteColor = Color.Green;
        }
        #endregion

        #region Messages

        /// <summary>
        /// Holds the messages to display to user.  Translations are not part of
        /// the eMedDoc protocol; need to be localized manually.
        /// 
        /// 11/12/2010 - DR 23015 - Updates to ESign timestamps and verify messages
        /// 02/24/12 - Added PDF Retreival Error message
        /// 04/23/12 - Added Message to display when user tries to print when no document is loaded.
        /// </summary>
        public class Messages
        {
            #region private members
            /// <summary>
            /// Maps a locale id to message text and is read by GetMissingValueMessage; the static
            /// constructor seeds one entry under key 2, and AddOrUpdateMissingValueMessage changes
            /// it afterwards.
            /// </summary>
            private static Dictionary<int, string> _missingValueDict = new Dictionary<int, string>();
            /// <summary>
            /// Works like the table above, read by GetEnglishEditedMessage and changed by
            /// AddOrUpdateEnglishEditedMessage, with the same single seeded key 2.
            /// </summary>
            private static Dictionary<int, string> _englishValueEditedDict = new Dictionary<int, string>();
            #endregion

            #region public messages
            /// <summary>
            /// These fields start null and get their English text in the static constructor, which
            /// the runtime runs before any Messages member is first accessed, so readers never see
            /// them unset. They stay writable, so callers can overwrite any message.
            /// </summary>
            public static string InvalidUri;
            public static string ServerNotAvailable;
            public static string NoVisibleControls;
            public static string SpecialtyListError;
            public static string DocumentListError;
            public static string ComboFavoriteRenameError;
            public static string ComboFavoriteCreationError;
            public static string AddFavoriteError;
            public static string DeleteFavoriteError;
            public static string ArchiveDocumentError;
            public static string MarkAsDefiniteError;
            public static string MarkAsPossibleError;
            public static string GetDocumentError;
            public static string ProviderSearchError;
            public static string PDFRetrievalError;
            public static string ESignVerificationError;
            public static string NoDocLoadedPrintError;
            public static string AllProceduresMarkedPossible;
            public static string ClearSignaturesWarning;
            public static string ArchiveDocumentWarning;
            public static string UnsavedSignatureWarning;
            #endregion

            #region Static English Constructor
            /// <summary>
            /// Runs once per process. The two dictionaries are created by their field initializers,
            /// which run before this body, so the Add calls below have instances to write to;
            /// because the runtime never repeats a static constructor, the Add of key 2 cannot meet
            /// a duplicate.
            /// </summary>
            static Messages()
            {
                // ErrorMessages
                InvalidUri = "Cannot reach server as URL appears to be incorrect.  Check the server name and resource path.";
                ServerNotAvailable = "Cannot connect to server.  Please contact your System Administrator.";
                NoVisibleControls = "All required fields are complete.  To see the fields that are not required, click the 'Show All' button.";
                SpecialtyListError = "Specialty list could not be retrieved from server.  Please contact your system administrator.";
                DocumentListError = "Document list could not be retrieved from server.  Please contact your system administrator.";
                ComboFavoriteRenameError = "An error occurred when trying to rename the combination favorite.  Try again or try a different name.\r\n\r\nIf the error continues, contact your system administrator.";
                ComboFavoriteCreationError = "An error occurred when trying to create your combination favorite.  Try again with a different name.\r\n\r\nIf the error continues, contact your system administrator.";
                AddFavoriteError = "An error occurred when trying to add the favorite.  Please contact your system administrator.";
                DeleteFavoriteError = "An error occured when trying to delete the favorite.  Please contact your system administrator.";
                ArchiveDocumentError = "An error occurred when trying to archive the document. If the condition continues, contact your system administrator.";
                MarkAsDefiniteError = "An error occured when trying to set the procedure to definite.  Try again, and if the condition continues contact your system administrator.";
                MarkAsPossibleError = "An error occured when trying to set the procedure to possible.  Try again, and if the condition continues contact your system administrator.";
                GetDocumentError = "An error occurred when trying to retrieve specified document.  Try again, and if the error continues contact your system administrator.";
                ProviderSearchError = "The request for matching providers failed.  Please try again, or contact your system administrator.";
                PDFRetrievalError = "The request to retrieve the PDF document failed.  Please try again, or contact your system administrator.";
                ESignVerificationError = "The request to verify electronic signature failed.  Please try again, or use the capture device to sign.";
                NoDocLoadedPrintError = "No document is open.  Open the document you wish to print, then click the Print button.";
                AllProceduresMarkedPossible = "You have marked all the procedures as possibles.  There must be at least one definite procedure.";

                // confirmation messages
                ClearSignaturesWarning = "All signatures and any manual edits to the document will be lost, " + Environment.NewLine +
                            "but any choices in the input tabs will be preserved. " + Environment.NewLine +
                            Environment.NewLine +
                            "Click 'OK' to continue and clear signatures.";

                ArchiveDocumentWarning = "Are you sure you want to delete this document?";

                UnsavedSignatureWarning = "There appears to be a signature capture started but not completed.  Please save the signature or clear it before clicking the 'Go Back' button.";

                // Localized missing messages.
                _missingValueDict.Add(2, "La traducción española estará incluido en el momento de la discusión.");
                // Only locale 2 is seeded in each table; for any other locale id the Get methods
                // below return string.Empty until an AddOrUpdate call adds it.
                _englishValueEditedDict.Add(2, "La entrada inglesa para este información ha cambiado.  Se proporcionará cualquier traducción requerida de los cambios durante la discusión.");
            }
            #endregion

            #region GET METHODS

            /// <summary>
            /// Returns the stored text for the locale, or string.Empty when no entry exists, so
            /// callers test the result instead of catching KeyNotFoundException. For example,
            /// locale 1 gives string.Empty unless it has been added.
            /// </summary>
            public static string GetMissingValueMessage(int pLocale)
            {
                if (_missingValueDict.ContainsKey(pLocale))
                {
                    return _missingValueDict[pLocale];
                }
                return string.Empty;
            }

            /// <summary>
            /// Performs the same lookup as GetMissingValueMessage, against the edited-English
            /// table.
            /// </summary>
            public static string GetEnglishEditedMessage(int pLocale)
            {
                if (_englishValueEditedDict.ContainsKey(pLocale))
                {
                    return _englishValueEditedDict[pLocale];
                }
                return string.Empty;
            }
            #endregion

            #region ADD METHODS FOR ADDING/UPDATING LEXICON VALUES

            /// <summary>
            /// Inserts or overwrites the entry, so calling it twice for the same locale keeps the
            /// second message, where a bare Add would throw ArgumentException on the duplicate key.
            /// Calling it with locale 2 replaces the text seeded by the static constructor. Changes
            /// are kept only in this process's memory.
            /// </summary>
            public static void AddOrUpdateMissingValueMessage(int pLocaleId, string pMessage)
            {
                // Locks on the dictionary object itself, so two threads updating this table take
                // turns between the key check and the write.
                lock (_missingValueDict)
                {
                    if (_missingValueDict.ContainsKey(pLocaleId))
                    {
                        _missingValueDict[pLocaleId] = pMessage;
                    }
                    else
                    {
                        _missingValueDict.Add(pLocaleId, pMessage);
                    }
                }

                // actual web service rep adding not implemented because
                // we don't store localized values.
            }

            /// <summary>
            /// Follows the same insert-or-overwrite rule as AddOrUpdateMissingValueMessage, for the
            /// edited-English table; the lock is on this table, so updates to the two tables do not
            /// block each other.
            /// </summary>
            public static void AddOrUpdateEnglishEditedMessage(int pLocaleId, string pMessage)
            {
                lock (_englishValueEditedDict)
                {
                    if (_englishValueEditedDict.ContainsKey(pLocaleId))
                    {
                        _englishValueEditedDict[pLocaleId] = pMessage;
                    }
                    else
                    {
                        _englishValueEditedDict.Add(pLocaleId, pMessage);
                    }
                }
            }
            #endregion
        }
        #endregion
    }
}
