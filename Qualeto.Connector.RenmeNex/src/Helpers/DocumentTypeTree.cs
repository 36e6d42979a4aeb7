/*
 * Turns a flat list of class entries into a forest of tree items, linking an entry under another
 * when its Parent.Name equals that entry's Name. Build clears the destination, picks the roots and
 * hands a shared working list to BuildHierarchy, which recursively takes children out of it, so
 * each entry is placed at most once. Entries whose parent chain loops, such as A under B and B
 * under A, never reach a root and are left out.
 */
using System.Collections.Generic;
using System.Linq;
using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;
using Qualeto.Connector.RenmeNex.Models;

namespace Qualeto.Connector.RenmeNex.Helpers
{
    public class DocumentTypeTree
    {
        public static void Build(List<ClassEntry> documentTypes, ICollection<DocumentTypeTreeItem> destination )
        {
            destination.Clear();

            // The copy lets the removals below leave the caller's list untouched.
            var sourceList = documentTypes.ToList();

            // An entry is a root when no entry in the list has its parent's name, which includes
            // entries with no parent; for example A (no parent), B (parent A) and C (parent X,
            // absent) give roots A and C.
            var rootLevel = sourceList.Where(p => sourceList.All(e => string.CompareOrdinal(p.Parent?.Name, e.Name) != 0)).ToList();

            foreach(var elementAtRoot in rootLevel)
                sourceList.Remove(elementAtRoot);

            foreach (var elementAtRoot in rootLevel)
            {
                var item = new DocumentTypeTreeItem(null, elementAtRoot.Name, elementAtRoot.Title, elementAtRoot);
                destination.Add(item);

                if (sourceList.Any())
                {
                    BuildHierarchy(item, sourceList);
                }
            }
        }

        private static void BuildHierarchy(DocumentTypeTreeItem parent, List<ClassEntry> sourceList)
        {
            // Children are found by comparing their parent's name with the node's Id, which Build
            // and this method set to the entry's Name.
            var childList = sourceList.Where(e=>string.CompareOrdinal(e.Parent?.Name, parent.Id) == 0).ToList();

            if (!childList.Any()) return;

            // Removing the matched children before recursing means deeper calls never add them a
            // second time.
            foreach (var child in childList)
                sourceList.Remove(child);

            foreach (var child in childList)
            {
                var item = new DocumentTypeTreeItem(null, child.Name, child.Title, child);
                parent.Children.Add(item);

                if (sourceList.Any())
                {
                    BuildHierarchy(item, sourceList);
                }
            }
        }
        
    }
}
