using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Qualeto.Settings.Interfaces;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Byte and text helpers of the stored connection properties.
    /// </summary>
    public static class ConnectionUtils
    {
        public static Encoding UTF8()
        {
            return new UTF8Encoding(false);
        }

        /// <summary>
        /// The key of a connection's property: the UTF-8 connection identifier followed by the property identifier.
        /// </summary>
        public static byte[] ToBytes(this string connectionId, Guid propertyId)
        {
            return UTF8().GetBytes(connectionId ?? string.Empty).Concat(propertyId.ToByteArray()).ToArray();
        }

        public static string ToUnsecureString(this byte[] value)
        {
            return value == null ? null : UTF8().GetString(value);
        }

        /// <summary>
        /// Joins blocks, each led by its length (-1 for a missing block).
        /// </summary>
        public static byte[] Join(this IEnumerable<byte[]> blocks)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                foreach (var block in blocks)
                {
                    writer.Write(block?.Length ?? -1);
                    if (block != null) writer.Write(block);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Splits what <see cref="Join"/> made back into its blocks.
        /// </summary>
        public static byte[][] Split(this byte[] value)
        {
            var blocks = new List<byte[]>();
            using (var reader = new BinaryReader(new MemoryStream(value ?? new byte[0])))
            {
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    var length = reader.ReadInt32();
                    blocks.Add(length < 0 ? null : reader.ReadBytes(length));
                }
            }
            return blocks.ToArray();
        }

        /// <summary>
        /// Copies a stored property into the typed property class that reads its value.
        /// </summary>
        public static T ConvertTo<T>(this IConnectionProperty property) where T : SqlConnectionProperty, new()
        {
            var source = (SqlConnectionProperty) property;
            var result = new T
            {
                Id = source.Id,
                ConnectionId = source.ConnectionId,
                ConnectorId = source.ConnectorId,
                PropertyId = source.PropertyId,
                Type = source.Type,
                Value = source.Value,
            };
            result.IsModified = false;
            return result;
        }
    }
}
