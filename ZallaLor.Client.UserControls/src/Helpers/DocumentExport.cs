/*
 * Runs the engine's DocumentProcessor on a pool thread, under the caller's culture and the engine
 * configuration held in DesktopClientMainViewModel._configure. StreamExportAsync feeds every
 * document into one processor and writes a single file. ProcessSaveFileInBackground opens a
 * processor per document and writes one file for each. Both hand the chosen SaveFormat to Write,
 * which picks the engine call and answers whether the engine reported success.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Braravik.Engine.Standard;
using Braravik.Engine.Standard.Models;
using Caliburn.Micro;
using NLog;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.UserControls.ViewModels;
using Logger = NLog.Logger;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Saving the workspace's documents through the engine, with the workspace's engine settings (masks,
    /// highlights, OCR languages): as one file (Word, Excel, text), or each document to a file of its own.
    /// </summary>
    public static class DocumentExport
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// All documents' pages into outPutFile; answers whether it was written, and the error when one stopped it.
        /// </summary>
        public static Task<(bool, Exception)> StreamExportAsync(this List<Document> documents, CultureInfo culture, IEventAggregator eventAggregator, CancellationToken cancellationToken, string outPutFile, SaveFormat saveFormat)
        {
            return Task.Run(() =>
            {
                // Pool threads don't take the caller's culture, so it is set here before the
                // engine runs.
                Thread.CurrentThread.CurrentCulture = culture;
                try
                {
                    using (var processor = new DocumentProcessor { Config = DesktopClientMainViewModel._configure })
                    {
                        foreach (var document in documents)
                        {
                            // Cancellation throws here, and the catch below turns it into (false,
                            // exception), so a cancelled export ends as a failure rather than as a
                            // cancelled task.
                            cancellationToken.ThrowIfCancellationRequested();
                            processor.AddImage(document.Path, string.Empty, false);
                        }

                        // No template is passed here, so a PDF/A export uses conformance level
                        // PdfA1B.
                        return (Write(processor, outPutFile, saveFormat, null), (Exception)null);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    return (false, e);
                }
            });
        }

        /// <summary>
        /// Each document to its own file in the background: the first to outPutFile, the next ones numbered beside it
        /// (name_1.ext, ...). A failed file is deleted and logged; the others are still written.
        /// </summary>
        public static Task ProcessSaveFileInBackground(this List<Document> documents, CultureInfo culture, IEventAggregator eventAggregator, CancellationToken cancellationToken, string outPutFile, SaveFormat saveFormat, QualetoTemplateBase template)
        {
            return Task.Run(() =>
            {
                Thread.CurrentThread.CurrentCulture = culture;
                // Cancellation is checked only between documents: the file in progress finishes,
                // and files already written stay.
                for (var i = 0; i < documents.Count && !cancellationToken.IsCancellationRequested; i++)
                {
                    // Example: with outPutFile C:\out\scan.pdf, the first document goes to
                    // C:\out\scan.pdf and the third to C:\out\scan_2.pdf.
                    var fileName = i == 0 ? outPutFile : Path.Combine(Path.GetDirectoryName(outPutFile) ?? string.Empty,
                        Path.GetFileNameWithoutExtension(outPutFile) + "_" + i + Path.GetExtension(outPutFile));
                    try
                    {
                        using (var processor = new DocumentProcessor { Config = DesktopClientMainViewModel._configure })
                        {
                            processor.AddImage(documents[i].Path, string.Empty, false);
                            // Success skips the cleanup below; a false answer and an exception
                            // both fall through to it.
                            if (Write(processor, fileName, saveFormat, template))
                                continue;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                    }

                    Logger.Error("Saving {0} as {1} failed", documents[i].Path, fileName);
                    // A partly written file is removed so that no broken output is left under the
                    // name.
                    if (File.Exists(fileName))
                        File.Delete(fileName);
                }
            });
        }

        private static bool Write(DocumentProcessor processor, string fileName, SaveFormat saveFormat, QualetoTemplateBase template)
        {
            switch (saveFormat)
            {
                case SaveFormat.Pdf:
                    return processor.GeneratePdf(fileName);
                case SaveFormat.SearchablePdf:
                    return processor.SavePdf(fileName, out _, true, string.Empty, false);
                case SaveFormat.PdfA:
                case SaveFormat.SearchablePdfA:
                    // Both PDF/A formats share one call and differ only in the last argument,
                    // which is true only for SearchablePdfA. The conformance level is the
                    // template's, else PdfA1B.
                    return processor.SavePdfA(fileName, string.Empty, false, (int)(template?.OutputPdfAConformanceLevel ?? PdfAConformanceLevel.PdfA1B),
                        saveFormat == SaveFormat.SearchablePdfA);
                case SaveFormat.Tiff:
                    return processor.SaveTiff(fileName, string.Empty, false, 100);
                case SaveFormat.Docx:
                    return processor.GenerateWord(fileName, out _);
                case SaveFormat.Xlsx:
                    return processor.GenerateExcel(fileName, out _);
                case SaveFormat.Txt:
                    return processor.GenerateTxtFile(fileName);
                default:
                    // Any other format is written by the engine's plain Save.
                    return processor.Save(fileName);
            }
        }
    }
}
