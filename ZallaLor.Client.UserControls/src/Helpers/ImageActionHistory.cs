using System;
using System.Collections.Generic;
using System.Drawing;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// The edits recorded on a page (turned, mirrored) that its image does not hold yet; Apply makes them on a copy.
    /// </summary>
    public class ImageActionHistory
    {
        private readonly List<Func<Bitmap, Bitmap>> _actions = new List<Func<Bitmap, Bitmap>>();

        public void Add(Func<Bitmap, Bitmap> action) => _actions.Add(action);

        public int GetActionCount() => _actions.Count;

        /// <summary>A copy of the image with every edit made in order; each edit returns a new bitmap.</summary>
        public Bitmap Apply(Bitmap image)
        {
            var result = new Bitmap(image);
            foreach (var action in _actions)
            {
                var next = action(result);
                result.Dispose();
                result = next;
            }
            return result;
        }

        public void Clear() => _actions.Clear();
    }
}
