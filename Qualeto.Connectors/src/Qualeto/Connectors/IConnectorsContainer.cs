/*
 * Declares a registry that loads connectors from a path for a locale and holds wrappers in a
 * dictionary keyed by string. It answers queries about a single connector, such as version,
 * description and settings. It also declares calls for upload, export, import and folder browsing,
 * each taking a connector guid or an IConnector.
 */
using Qualeto.Settings;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Qualeto.Connectors;

public interface IConnectorsContainer
{
    #region Instance Properties

    Dictionary<string, QualetoConnectorWrapper> Connectors { get; }

    #endregion

    #region Instance Methods

    Qualeto.Connector.IQualetoConnector GetConnector(string connectorGuid);
    Qualeto.Connector.IQualetoImportExportConnector GetIoConnector(string connectorGuid);
    QualetoConnectorWrapper GetWrapper(string connectorGuid);
    void LoadConnectors(string connectorPath, string locale);
    void SetLocale(string locale);
    Task<object> GetFolders(IConnector connector, string folder, string folderSource);

    string GetSettingsDescription(string connectorGuid, string settings);

    /// <summary>
    /// Unlike the other string getters here, this return is nullable, so callers must handle a
    /// missing version.
    /// </summary>
    string? GetVersion(string connectorGuid);

    string GetDescription(string connectorGuid);

    string GetSettings(string connectorGuid);

    void SetupConnector(IConnector connector);

    /// <summary>
    /// This overload takes a whole IConnectors list, while the next takes a single connector.
    /// </summary>
    void Upload(IConnectors connectors, string fileName);

    void Upload(IConnector connector, string fileName);

    void UploadExternal(IConnector connector, string file, Dictionary<string, string>? metadataValues, string name, string folder); 
    
    object GetTypes(IConnector connector);
        
    Task GetSubFoldersExAsync(IConnector connector, object parentFolder, CancellationToken token);

    void InstanceAdded(string connectorGuid, int instance);

    /// <summary>
    /// Import takes a string-to-string dictionary of the same shape as filesToImport.
    /// </summary>
    Dictionary<string, string> Export(string connectorGuid, string settings, string exportTo);

    string Import(string connectorGuid, int order, string settings, string importTo,
        Dictionary<string, string> filesToImport);

    #endregion
}
