/*
 * Checks the JSON DTOs with ServiceStack.Text. Sample and Fill recursively give every writable
 * property a value different from its default. The theory runs once for each public class in
 * JsonDto's namespace: it serialises a filled instance, looks for each property name as a key, and
 * compares the re-serialised copy with the first JSON. A second test round-trips responses built
 * through their constructors, and checks that empty or null input leaves the list null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using ServiceStack.Text;
using ZallaLor.WebService.Json.Dto;
using Xunit;

namespace ZallaLor.WebService.Json.Dto.Tests
{
    public class DtoSerializationTests
    {
        // Fills every settable property with a non-default value, nested DTOs included.
        private static object Sample(Type type, string name)
        {
            // Strings get the property name, so each value in the JSON can be traced to its
            // property.
            if (type == typeof(string)) return name + "-value";
            if (type == typeof(bool)) return true;
            if (type == typeof(int)) return 7;
            if (type == typeof(DateTime)) return new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            // The last declared value differs from the default first value whenever the enum has
            // more than one member.
            if (type.IsEnum) return Enum.GetValues(type).Cast<object>().Last();
            if (type == typeof(byte[])) return new byte[] { 1, 2, 3 };
            if (type.IsArray)
            {
                // Two elements per array, each sampled under the name plus its index, for example
                // "Tags0" and "Tags1".
                var array = Array.CreateInstance(type.GetElementType(), 2);
                array.SetValue(Sample(type.GetElementType(), name + "0"), 0);
                array.SetValue(Sample(type.GetElementType(), name + "1"), 1);
                return array;
            }
            // Only the exact interface type is matched, and it is given a single entry keyed by
            // the property name.
            if (type == typeof(IDictionary<string, string>)) return new Dictionary<string, string> { { name, "answer" } };
            // Any other type is treated as a DTO: it is created without running a constructor and
            // filled recursively.
            return Fill(FormatterServices.GetUninitializedObject(type));
        }

        private static object Fill(object dto)
        {
            // Stream properties are skipped; they have no JSON value to compare.
            foreach (var property in dto.GetType().GetProperties().Where(p => p.CanWrite && p.PropertyType != typeof(Stream)))
                property.SetValue(dto, Sample(property.PropertyType, property.Name));
            return dto;
        }

        public static IEnumerable<object[]> Dtos()
        {
            // Every public class in JsonDto's namespace becomes one theory case.
            return typeof(JsonDto).Assembly.GetTypes()
                .Where(t => t.IsClass && t.IsPublic && t.Namespace == typeof(JsonDto).Namespace)
                .Select(t => new object[] { t });
        }

        [Theory]
        [MemberData(nameof(Dtos))]
        public void DtoRoundTripsUnderItsPropertyNames(Type type)
        {
            var dto = Fill(FormatterServices.GetUninitializedObject(type));

            string json = JsonSerializer.SerializeToString(dto, type);
            var back = JsonSerializer.DeserializeFromString(json, type);

            foreach (var property in type.GetProperties().Where(p => p.CanWrite && p.PropertyType != typeof(Stream)))
                Assert.Contains("\"" + property.Name + "\":", json);
            Assert.IsType(type, back);
            // Equal JSON after a second serialisation shows every value survived, without needing
            // equality on the DTOs.
            Assert.Equal(json, JsonSerializer.SerializeToString(back, type));
        }

        [Fact]
        public void ServerBuiltResponsesReachTheClient()
        {
            var modified = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            var info = new ClientTemplateModificationInfo { Guid = "T1", TemplateModificationDateTime = modified, IconModificationDateTime = modified };
            var template = new ClientTemplateInfo { ModificationInfo = info, Name = "Invoices", GlobalQuestions = new[] { new JsonQuestion { TagName = "Customer" } } };

            // These responses are built through their constructors, the way the server builds
            // them, and then serialised and read back.
            var infos = JsonSerializer.DeserializeFromString<GetJsonTemplateInfosResponse>(
                JsonSerializer.SerializeToString(new GetJsonTemplateInfosResponse(new[] { info })));
            var full = JsonSerializer.DeserializeFromString<GetJsonTemplateResponse>(
                JsonSerializer.SerializeToString(new GetJsonTemplateResponse(template)));
            var items = JsonSerializer.DeserializeFromString<JsonPicklistItemsResponse>(
                JsonSerializer.SerializeToString(new JsonPicklistItemsResponse("P1", new[] { new JsonPicklistItem { Key = "k", Value = "v" } })));

            Assert.Equal("T1", infos.TemplateInfos.Single().Guid);
            // The date set as TemplateModificationDateTime is read back through
            // TemplateModificationDate.
            Assert.Equal(modified, infos.TemplateInfos.Single().TemplateModificationDate);
            Assert.Equal("Invoices", full.Template.Name);
            Assert.Equal("Customer", full.Template.GlobalQuestions.Single().TagName);
            Assert.Equal("v", items.Items.Single().Value);
            // An empty array passed to the constructor is expected to leave TemplateInfos null.
            Assert.Null(new GetJsonTemplateInfosResponse(new ClientTemplateModificationInfo[0]).TemplateInfos);
            // A null item list stays null.
            Assert.Null(new JsonPicklistItemsResponse("P2", null).Items);
        }
    }
}
