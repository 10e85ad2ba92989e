/*
 * Holds the identity and document references of a document instance and writes them as a JSON
 * string. ToJsonString nests categoryId, parentId and a documents array under a "references"
 * object next to documentInstanceGuid, with the Guids written as strings. Locales is not included
 * in the output.
 */
using System;
using System.Collections.Generic;
using CyveVo.iMedDocument.SupportLibrary.Communication;
using Newtonsoft.Json;


namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    public class DocumentInstanceInfo
    {
        public Guid DocumentInstanceGuid { get; set; }
        public int CategoryId { get; set; }
        public List<int> Locales { get; set; }
        public List<ToolkitRequest.DocumentInfo> DocumentReferences { get; set; }
        public int ParentId { get; set; }

        public string ToJsonString()
        {
            //Build the json structure.
            var jsonStructure = new JavaScriptObject();

            jsonStructure.Add("documentInstanceGuid", DocumentInstanceGuid.ToString());

            var jsonReferencesSection = new JavaScriptObject();
            jsonStructure.Add("references", jsonReferencesSection);

            jsonReferencesSection.Add("categoryId", CategoryId);
            jsonReferencesSection.Add("parentId", ParentId);

            var jsonDocumentReferencesSection = new JavaScriptArray();
            jsonReferencesSection.Add("documents", jsonDocumentReferencesSection);

            // A null DocumentReferences makes this loop throw, so it must be set before
            // serializing; an empty list gives an empty documents array.
            foreach (ToolkitRequest.DocumentInfo documentInfo in DocumentReferences)
            {
                var jsonDocInfo = new JavaScriptObject();
                jsonDocInfo.Add("id", documentInfo.DocumentId);
                jsonDocInfo.Add("type", documentInfo.Type);
                jsonDocInfo.Add("name", documentInfo.Name);
                // Written as a string so the JSON holds the Guid's text form.
                jsonDocInfo.Add("guid", documentInfo.Guid.ToString());
                jsonDocInfo.Add("possible", documentInfo.PossibleStatus);
                jsonDocInfo.Add("categoryId", documentInfo.CategoryId);

                jsonDocumentReferencesSection.Add(jsonDocInfo);
            }

            return JavaScriptConvert.SerializeObject(jsonStructure);
        }
        
    }
}
