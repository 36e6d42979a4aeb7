/*
 * Holds a document given either as a string or as a stream. It checks the type when it is built
 * and exposes the document untyped through Doc.
 */
using System;
using System.IO;
using ZallaLor.SystemTypes;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class StreamOrNamePair
    {
        readonly object _doc;
        public StreamOrNamePair(object doc)
        {
            // Null skips the check, so Doc may be null.
            if (doc != null)
                CheckObject(doc);
            _doc = doc;
        }

        public static StreamOrNamePair Create(string doc)
        {
            return new StreamOrNamePair(doc);
        }

        public static StreamOrNamePair Create(Stream doc)
        {
            return new StreamOrNamePair(doc);
        }

        public static StreamOrNamePair Create(NamePair namePair)
        {
            return new StreamOrNamePair(namePair.Doc);
        }

        private static void CheckObject(object value)
        {
            // Anything other than a Stream or a string, such as an int, raises ArgumentException.
            if (!(value is Stream) && !(value is string))
            {
                throw new ArgumentException("NamePair should either be string or stream. Type of parameter is:" + (value != null ? value.GetType().ToString() : null));
            }
        }

        public object Doc { get { return _doc; } }
    }
}
