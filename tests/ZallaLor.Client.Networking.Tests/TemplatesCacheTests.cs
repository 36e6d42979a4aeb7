using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ServiceStack;
using Xunit;
using ZallaLor.Client.Networking.Cache;
using ZallaLor.Common;
using ZallaLor.WebService.Json.Dto;

namespace ZallaLor.Client.Networking.Tests
{
    public class TemplatesCacheTests
    {
        private static TemplatesCache NewCache(ServerFixture fixture, string folder)
        {
            // The mutex name carries a new Guid on each call, so no two caches built here get the
            // same name.
            return new TemplatesCache(folder, fixture.WebService, new ZallaLor.Common.Directory(), new ZallaLor.Common.File(), new FileStreamFactory(),
                new SvMutex(false, "ZallaLor.Client.Networking.Tests." + System.Guid.NewGuid().ToString("N")));
        }

        private static void WriteTemplate(ServerFixture fixture, string guid, string name, DateTime modified)
        {
            var template = new JsonTemplate { Guid = guid, Name = name, TemplateModificationDate = modified };
            // Writing the same guid again overwrites the file; the second test changes t1 this
            // way.
            System.IO.File.WriteAllText(System.IO.Path.Combine(fixture.DataFolder, "templates", guid + ".json"), template.ToJson());
        }

        [Fact]
        public async Task ListAndLoadTemplate_ThenFindItInTheCacheAfterReload()
        {
            using (var fixture = new ServerFixture())
            {
                WriteTemplate(fixture, "t1", "Invoices", new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc));
                fixture.SignIn();
                string folder = System.IO.Path.Combine(fixture.DataFolder, "cache");

                var infos = await fixture.WebService.GetTemplateInfosAsync();
                var loaded = await fixture.WebService.GetTemplateAsync("t1");
                // The cache that updates is dropped at once. Only a second instance on the same
                // folder, through Load, shows what UpdateAsync wrote to disk.
                await NewCache(fixture, folder).UpdateAsync();
                var reloaded = NewCache(fixture, folder);
                reloaded.Load();

                Assert.Equal("t1", infos.TemplateInfos.Single().Guid);
                Assert.Equal("Invoices", loaded.Template.Name);
                Assert.Equal("Invoices", reloaded.Items.Single().Name);
                Assert.Equal(loaded.Template.TemplateModificationDate, reloaded.Items.Single().TemplateModificationDate);

                // Clear is checked through yet another instance: an empty list after Load means
                // the templates are gone from the folder, not only from the cleared object.
                reloaded.Clear();
                var cleared = NewCache(fixture, folder);
                cleared.Load();
                Assert.Empty(cleared.Items);
            }
        }

        [Fact]
        public async Task Update_ReplacesChangedTemplates_AndDropsRemovedOnes()
        {
            using (var fixture = new ServerFixture())
            {
                WriteTemplate(fixture, "t1", "Invoices", new DateTime(2024, 1, 1));
                WriteTemplate(fixture, "t2", "Orders", new DateTime(2024, 1, 1));
                fixture.SignIn();
                string folder = System.IO.Path.Combine(fixture.DataFolder, "cache");
                var cache = NewCache(fixture, folder);
                await cache.UpdateAsync();

                // t1 gets a new name and a later date, and t2's file goes away, so the next
                // UpdateAsync must replace one entry and drop the other.
                WriteTemplate(fixture, "t1", "Invoices 2", new DateTime(2024, 2, 1));
                System.IO.File.Delete(System.IO.Path.Combine(fixture.DataFolder, "templates", "t2.json"));
                await cache.UpdateAsync();
                var reloaded = NewCache(fixture, folder);
                reloaded.Load();

                // The updating instance and a fresh one loaded from disk must both hold only the
                // renamed t1.
                Assert.Equal(new[] { "Invoices 2" }, cache.Items.Select(t => t.Name));
                Assert.Equal(new[] { "Invoices 2" }, reloaded.Items.Select(t => t.Name));
            }
        }
    }
}
