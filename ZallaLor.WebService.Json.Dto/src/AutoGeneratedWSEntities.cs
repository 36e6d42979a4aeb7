/*
 * Holds client template data as plain structs: name, description, icon bytes, global and template
 * questions and scan settings, plus a modification record with a GUID string and separate template
 * and icon timestamps.
 */
namespace ZallaLor.WebService.Json.Dto {
    using ServiceStack;
    using System;
    
    
    public struct ClientTemplateInfo {
        
        /// <summary>
        /// Copying a ClientTemplateInfo copies this nested struct by value, but the array fields
        /// stay shared between copies.
        /// </summary>
        public ClientTemplateModificationInfo ModificationInfo;
        
        public string Description;
        
        public string Name;
        
        public byte[] Icon;
        
        public JsonQuestion[] GlobalQuestions;
        
        public JsonQuestion[] TemplateQuestions;
        
        public JsonScanSettings ScanSettings;
    }
    
    public struct ClientTemplateModificationInfo {
        
        public string Guid;
        
        public System.DateTime TemplateModificationDateTime;
        
        public System.DateTime IconModificationDateTime;
    }
}
