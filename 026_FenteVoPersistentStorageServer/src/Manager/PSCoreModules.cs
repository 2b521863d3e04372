/*
 * Holds a fixed table that maps each CoreObjectType to the storage module that keeps items of that
 * type, given as a module id, a URI name and a file extension. The static lookups GetId, GetUri
 * and GetExtension scan that table in order and return the value from the first row whose Type
 * matches, throwing ArgumentOutOfRangeException for a type without a row. RegisterAllModules walks
 * the same table and asks the storage to register each module it does not already know, so
 * repeated calls do not register a module twice. The table is private and is only read by the
 * methods here.
 */
using System;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Server.Manager
{
    public static class PSCoreModules
    {
        #region Nested Types

        /// <summary>
        /// One table row pairing an object type with the id, URI and extension its storage module
        /// is registered under.
        /// </summary>
        public struct ModuleType
        {
            #region Fields

            public readonly CoreObjectType Type;
            public Guid ModuleId;
            public readonly string Uri;
            public readonly string Extension;

            #endregion

            #region Constructors

            /// <summary>
            /// All four values are stored unchanged; nothing is validated, so a row with a
            /// duplicate id or an empty URI would be accepted here.
            /// </summary>
            public ModuleType(CoreObjectType type, Guid moduleId, string uri, string extension)
            {
                Type = type;
                ModuleId = moduleId;
                Uri = uri;
                Extension = extension;
            }

            #endregion
            #region Methods

            public bool RegisterMe(IPersistentStorage storage)
            {
                // Status is checked first, so a storage that is not Ready returns false without
                // being asked anything else, and RegisterAllModules then fails for every row.
                if (storage.Status != PSConstants.PSStatusType.Ready)
                {
                    return false;
                }
                // An already registered id counts as success, which makes this call safe to repeat
                // on every start.
                if (storage.IsModuleRegistred(ModuleId))
                {
                    return true;
                }
                // Only reached for a Ready storage that does not yet know this id; the storage's
                // own result is returned as is.
                return storage.RegisterPSModule(Uri, Extension, ModuleId);
            }

            public override string ToString()
            {
                // Formatting a row, for example in a log message, therefore shows only its module
                // id and not its type or URI.
                return ModuleId.ToString();
            }

            #endregion
        }

        #endregion
        #region Fields

        /// <summary>
        /// Each of the 28 CoreObjectType values listed here appears in exactly one row, and the
        /// URIs and extensions also differ from row to row, so each lookup has one answer. A type
        /// without a row makes all three lookups throw. The notes module is not in this table;
        /// NotesManager registers its own id with the URI "notesManager" and extension "note". The
        /// last id is written in upper case, which the Guid constructor parses the same way as
        /// lower case.
        /// </summary>
        private static readonly ModuleType[] AllTypes = new[]
                                                   {
                                                       new ModuleType(CoreObjectType.Controller,
                                                                 new Guid("c846d2d5-8b86-402d-b1ae-6c07d0e59775"),
                                                                 "Controllers",
                                                                 "coc"),
                                                       new ModuleType(CoreObjectType.Group,
                                                                 new Guid("b57bf69e-8dfd-4fb1-94af-c498f56ebff9"),
                                                                 "Groups",
                                                                 "cog"),
                                                       new ModuleType(CoreObjectType.Archive,
                                                                 new Guid("36841037-fe8d-4757-879c-d42fc7b4e4f9"),
                                                                 "Archives",
                                                                 "arch"),
                                                       new ModuleType(CoreObjectType.Style,
                                                                 new Guid("ae565f6e-cd8e-4ff3-9e77-d76758aa9e6c"),
                                                                 "Styles",
                                                                 "cos"),
                                                       new ModuleType(CoreObjectType.AstArchive,
                                                                 new Guid("9265a976-c010-48f3-adc5-487cd88ba956"),
                                                                 "AstArchives", "ast"),  // For astarchive
                                                       new ModuleType(CoreObjectType.Template,
                                                                 new Guid("194e314f-7adc-4864-8a5d-1dbcc5ebc4a8"),
                                                                 "Templates",
                                                                 "cot"),  // For configuration template
                                                       new ModuleType(CoreObjectType.HmiProject,
                                                                 new Guid("4bda8fc8-6b4a-4973-a89a-ecb12fe88501"),
                                                                 "HmiProjects",
                                                                 "hmi"), // For HmiProject
                                                       new ModuleType(CoreObjectType.Manual,
                                                                 new Guid("e6c94c3f-2c53-4646-a1c3-c6e0f936b4bd"),
                                                                 "Manuals",
                                                                 "man"),
                                                       new ModuleType(CoreObjectType.EcuFile,
                                                                 new Guid("d1d18c4f-974b-4205-8880-8db7fde84ee3"),
                                                                 "EcuFile",
                                                                 "ecu"),
                                                       new ModuleType(CoreObjectType.GraphicFont,
                                                                 new Guid("eb075597-02df-4629-8d07-a07f2c1456fa"),
                                                                 "GraphicFont",
                                                                 "grf"),
                                                       new ModuleType(CoreObjectType.ControlWindow,
                                                                 new Guid("aa7bf17c-9f20-4898-80f1-7b8536d2a478"),
                                                                 "ControlWindow",
                                                                 "cow"),
                                                       new ModuleType(CoreObjectType.Image,
                                                                 new Guid("3ebb6dad-699a-4ed2-9b03-b32e26a9bf2a"),
                                                                 "Image",
                                                                 "img"),
                                                       new ModuleType(CoreObjectType.Dictionary,
                                                                 new Guid("29014aba-60c0-4504-bca0-10be113ce17b"),
                                                                 "Dictionaries",
                                                                 "cod"),
                                                       new ModuleType(CoreObjectType.Firmware,
                                                                 new Guid("64160721-abb2-4261-8361-9466eeba9fe2"),
                                                                 "Firmwares",
                                                                 "frm"),
                                                       new ModuleType(CoreObjectType.Clone,
                                                                 new Guid("544d6307-f69d-4a20-be58-c444d7512007"),
                                                                 "Clone",
                                                                 "cln"),
                                                       new ModuleType(CoreObjectType.Curve,
                                                                 new Guid("c7ae1f11-ad55-41e6-be06-09966cc04c55"),
                                                                 "Curves",
                                                                 "crv"),
                                                       new ModuleType(CoreObjectType.GeneralFile,
                                                                 new Guid("d92dfc98-e749-44b1-90d6-dd31161ddd41"),
                                                                 "General",
                                                                 "xxx"),
                                                       new ModuleType(CoreObjectType.Connection,
                                                                 new Guid("879140fd-82e8-452b-a557-069958573650"),
                                                                 "Connection",
                                                                 "con"),
                                                       new ModuleType(CoreObjectType.ConfFile,
                                                                 new Guid("7f959483-709c-4fee-83b7-321163e6ebc6"),
                                                                 "ConfFiles",
                                                                 "conf"),
                                                       new ModuleType(CoreObjectType.Help,
                                                                 new Guid("5c811979-6d85-4e2a-bc81-6cd719b4db7a"),
                                                                 "help",
                                                                 "hlp"),
                                                       new ModuleType(CoreObjectType.QuickConnection,
                                                                 new Guid("ebdfe304-a69d-4cd4-a13d-e515680156f0"),
                                                                 "QuickConn",
                                                                 "qkc"),
                                                       new ModuleType(CoreObjectType.Password,
                                                                 new Guid("4a3351fb-dcf0-4b9f-8887-7c058c14ce04"),
                                                                 "Passwords",
                                                                 "pas"),
                                                       new ModuleType(CoreObjectType.TranslationUi, new Guid("99616fa7-dbcc-4688-a576-380025972d40"),"Translation", "tui"),
                                                       new ModuleType(CoreObjectType.Font, new Guid("683259f6-15a1-445b-bc10-44d55bb73ca9"),"Font", "fnt"),
                                                       new ModuleType(CoreObjectType.EcuList, new Guid("d4798b85-3848-4b56-8e17-f78423847712"),"EcuList", "esl"),
                                                       new ModuleType(CoreObjectType.FwModule, new Guid("71769cf7-f2f8-4ca8-8a07-99dbe526d434"),"FwModule", "fwm"),
                                                       new ModuleType(CoreObjectType.FwExtras, new Guid("73166ab9-cb60-42a4-8ad2-ad9ef355d957"),"FwExtras", "fwe"),
                                                       new ModuleType(CoreObjectType.BufferedArchive, new Guid("1D1389A2-5FE9-4785-927E-283E96BCEF83"), "BufferedArchives", "bar"),
                                                   };

        #endregion
        #region Methods
        public static Guid GetId(CoreObjectType type)
        {
            // Linear scan over the rows. Example: GetId(CoreObjectType.Style) compares Controller,
            // Group and Archive first and returns the id from the fourth row.
            foreach (var module in AllTypes)
            {
                if (type == module.Type)
                {
                    return module.ModuleId;
                }
            }
            // Thrown without a message, both for types with no row and for integer values cast to
            // CoreObjectType that name no member.
            throw new ArgumentOutOfRangeException();
        }

        public static string GetUri(CoreObjectType type)
        {
            // Same scan as GetId, returning the URI; for example Help yields "help" and
            // GeneralFile yields "General", so the URI does not always follow the type name.
            foreach (var module in AllTypes)
            {
                if (type == module.Type)
                {
                    return module.Uri;
                }
            }
            throw new ArgumentOutOfRangeException();
        }

        public static string GetExtension(CoreObjectType type)
        {
            // Same scan, returning the extension, which is the text passed to RegisterPSModule;
            // lengths differ, for example "arch" and "conf" have four letters while "ast" has
            // three.
            foreach (var module in AllTypes)
            {
                if (type == module.Type)
                {
                    return module.Extension;
                }
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Zaregistruje vsechny platne moduly
        /// </summary>
        public static bool RegisterAllModules(IPersistentStorage storage)
        {
            // The loop does not stop at the first failure, so every row still gets a registration
            // attempt; the result is true only when every module was registered or was already
            // known.
            bool retVal = true;
            foreach (var module in AllTypes)
            {
                if (!module.RegisterMe(storage))
                {
                    retVal = false;
                }
            }
            return retVal;
        }

        #endregion
    }
}
