/*
 * Runs a scripted session against a running PS server with two clients. One, built with a
 * WcfEventClient, only receives the server's notices and prints them. Changes are made through the
 * other client and through the connection and archive helpers: a controller, a connection and an
 * archive are added, all items of those types are listed, the controller is renamed, the archive
 * is deleted, a setting is saved and read back, and a note is added. Each step prints its result.
 * The program returns 1 when either client finds no server, and 0 otherwise.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorage.PSClient.LiteEdit3;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorageClientExample
{
    /// <summary>
    /// Example client of the running PS server: one client makes changes (a controller, a connection,
    /// an archive with field data, a setting, a note) while a second one, subscribed with an event
    /// client, prints the server's notices of them.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // These handlers only print; they fire for the listener client, which is given this
            // event client.
            var events = new WcfEventClient();
            events.DataAdded += (type, id) => Console.WriteLine($"  event: {type} {id} added");
            events.DataUpdated += (type, id) => Console.WriteLine($"  event: {type} {id} updated");
            events.DataDeleted += (type, id) => Console.WriteLine($"  event: {type} {id} deleted");
            events.StoreSettings += (itemId, product) => Console.WriteLine($"  event: setting {itemId} of {product} stored");
            events.NoteAdded += (type, id) => Console.WriteLine($"  event: note added to {type} {id}");

            using (var listener = new PsClient(events))
            using (var client = new PsClient())
            {
                // Both clients must reach the server, or the run ends with exit code 1.
                if (!listener.ServerActive || !client.ServerActive)
                {
                    Console.Error.WriteLine("No PS server answers at " + client.PsParametrization.WcfPipeAddress);
                    return 1;
                }
                Console.WriteLine($"PS server {client.GetPsVersion()} at {client.PsParametrization.WcfPipeAddress}");
                new LiteEditClient(client);

                var controller = new ControllerDto(Guid.NewGuid()) { Name = "Example genset" };
                var connectionId = ConnectionsHelper.GetInstance().AddIBConnection("Example Ethernet", 1, "0000", "127.0.0.1", 23);
                var archive = ArchiveHelper.GetInstance().CreateBaseArchiveDto("Example archive", (byte)ControllerTypeDto.InteliLite, 1, 0, new Version(1, 0));
                // A first command-line argument names a file whose bytes become the archive's
                // field data; without it, the three bytes 1, 2, 3 are used.
                var data = args.Length > 0 ? File.ReadAllBytes(args[0]) : new byte[] { 1, 2, 3 };
                // The connection counts as added when a non-empty Guid comes back.
                Console.WriteLine($"Add controller: {client.Add(CoreObjectType.Controller, controller)}, connection: {connectionId != Guid.Empty}, " +
                                  $"archive with {data.Length} bytes: {ArchiveHelper.GetInstance().AddArchive(archive, data)}");

                foreach (var type in new[] { CoreObjectType.Controller, CoreObjectType.Connection, CoreObjectType.Archive })
                {
                    // Each item is printed through Describe; archives with field data also show
                    // their size.
                    Console.WriteLine($"{type}: " + string.Join(", ", client.SelectAll(type).Cast<ItemDto>().Select(item => Describe(client, type, item))));
                }

                // The read back through GetSingle shows the name the server now holds.
                controller.Name = "Example genset, renamed";
                Console.WriteLine($"Update controller: {client.Update(CoreObjectType.Controller, controller)}, " +
                                  $"now {((ControllerDto)client.GetSingle(CoreObjectType.Controller, controller.Id)).Name}");
                Console.WriteLine($"Delete archive: {ArchiveHelper.GetInstance().DeleteArchive(archive.Id)}");

                // A fresh product Guid keeps this setting apart from any stored earlier.
                var product = Guid.NewGuid();
                string theme;
                // When GetStringSettings returns false, "-" is printed instead of the value.
                Console.WriteLine($"Save setting: {client.SaveSettings("dark", "Theme", product)}, read back: " +
                                  (client.GetStringSettings(out theme, "Theme", product) ? theme : "-"));
                // The note is attached to the controller through its type and id.
                var note = new Note { Id = Guid.NewGuid(), Name = "Service", Description = "Oil changed", User = Environment.UserName };
                Console.WriteLine($"Add note: {client.AddNote(note, CoreObjectType.Controller, controller.Id)}");

                // The server's notices are one-way calls: give the last ones a moment to arrive.
                Thread.Sleep(1000);
            }
            return 0;
        }

        /// <summary>
        /// The name comes from whichever of the three DTO types the item is, and is null for any
        /// other type. An archive whose field data can be read shows the byte count, for example
        /// "Example archive (3 bytes)".
        /// </summary>
        private static string Describe(PsClient client, CoreObjectType type, ItemDto item)
        {
            byte[] data;
            var name = (item as ControllerDto)?.Name ?? (item as ConnectionDto)?.Name ?? (item as ArchiveDto)?.Name;
            return type == CoreObjectType.Archive && client.GetFieldDataByGuid(type, out data, item.Id) && data != null
                ? $"{name} ({data.Length} bytes)"
                : name;
        }
    }
}
