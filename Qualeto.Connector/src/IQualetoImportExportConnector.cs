using System;

namespace Qualeto.Connector
{
    /// <summary>
    /// Adds import and export to the base connector contract.
    /// </summary>
    public interface IQualetoImportExportConnector : IQualetoConnector, IDisposable
    {
        void Import(int order, string exportedFiles, string destinationDirectory);
        
        string Export();
    }
}
