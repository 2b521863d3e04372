/*
 * Loads controller reference data from XML once per process and answers lookups on it: which
 * command arguments apply to a connected controller's type, application, branch and firmware
 * version, which client names may connect to which controller types, module names, and
 * programmable-controller descriptions. Each data set sits behind a Lazy field whose loader runs
 * on first access. GetModules, GetControllerDescriptions and the private list properties each
 * return a new list copied from the cached one. Command arguments come from the two files named by
 * CmdArgumentsPath and ContrSpecPath in the entry assembly's configuration, with embedded
 * resources as the fallback; the other sets come only from embedded resources. Global connection
 * settings are instead deserialized from their configured file on every call.
 */
using FenteVo.Controller.Common;
using FenteVo.GlobalShared;
using log4net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace FenteVo.Communication.ConnectionManager.Database
{
    public static class DatabaseFacade
    {
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory defaults to thread-safe execution-and-publication
        /// mode, so each loader runs at most once; an exception thrown by a loader is cached and
        /// rethrown on every later read of Value.
        /// </summary>
        private static readonly Lazy<List<CommandArgument>> CommandArgumentsLazy = new Lazy<List<CommandArgument>>(LoadCommandArguments);
        private static readonly Lazy<List<LegitimateConnection>> LegitimateConnectionsLazy = new Lazy<List<LegitimateConnection>>(LoadLegitimateConnections);
        private static readonly Lazy<List<Module>> ModulesLazy = new Lazy<List<Module>>(LoadModules);
        private static readonly Lazy<List<ControllerDescription>> ControllerDescriptionsLazy = new Lazy<List<ControllerDescription>>(LoadControllerDescriptions);
        private static readonly ILog Log = LogManager.GetLogger(typeof(DatabaseFacade));

        /// <summary>
        /// Reopens the entry assembly's configuration on each read and yields null when the key is
        /// absent; a null here makes LoadCommandArguments use the embedded resources instead.
        /// </summary>
        private static string CmdArgumentsPath
        {
            get
            {
                var filePath = Assembly.GetEntryAssembly().Location;
                var configFile = ConfigurationManager.OpenExeConfiguration(filePath);
                return configFile.AppSettings.Settings["CmdArgumentsPath"]?.Value;
            }
        }
        private static string ContrSpecPath
        {
            get
            {
                var filePath = Assembly.GetEntryAssembly().Location;
                var configFile = ConfigurationManager.OpenExeConfiguration(filePath);
                return configFile.AppSettings.Settings["ContrSpecPath"]?.Value;
            }
        }
        /// <summary>
        /// Read twice per GetGlobalConnectionSettings call, once for the null check and once to
        /// open the file; null means the default settings object is returned.
        /// </summary>
        private static string GlobalConnectionSettingsPath
        {
            get
            {
                var filePath = Assembly.GetEntryAssembly().Location;
                var configFile = ConfigurationManager.OpenExeConfiguration(filePath);
                return configFile.AppSettings.Settings["GlobalConnectionSettingsPath"]?.Value;
            }
        }
        /// <summary>
        /// ToList builds a new list on each access, so callers that add or remove items leave the
        /// cached list untouched.
        /// </summary>
        private static List<CommandArgument> CommandArguments => CommandArgumentsLazy.Value.ToList();
        private static List<LegitimateConnection> LegitimateConnections => LegitimateConnectionsLazy.Value.ToList();

        public static List<Module> GetModules() => ModulesLazy.Value.ToList();

        public static List<ControllerDescription> GetControllerDescriptions() => ControllerDescriptionsLazy.Value.ToList();

        /// <summary>
        /// Keeps the loaded command arguments whose condition group fits the connection's
        /// controller type, application, branch and firmware major/minor version, turns them into
        /// named Command objects, and optionally drops commands the user may not write.
        /// </summary>
        public static List<Controller.Common.Command> GetCommands(ControllerConnection connection, bool skipCommandsWithoutAccessRights)
        {
            var configuration             = connection.Configuration;
            var controllerId              = (int)configuration.ConfigurationVersion.ControllerType;
            var application               = configuration.ApplicationInfo.Application;
            var branch                    = configuration.ApplicationInfo.Branch;
            var major                     = configuration.ApplicationInfo.Version.Major;
            var minor                     = configuration.ApplicationInfo.Version.Minor;
            IEnumerable<Controller.Common.Command> output = CommandArguments
                .Where(ca =>
                {
                    // An argument whose XML listed no contrspec has no group and applies to every
                    // controller.
                    if (ca.ConditionGroup == null) { return true; }
                    // The argument is kept when at least one non-exclusion condition matches and
                    // no exclusion condition matches. Within a condition a null field is a
                    // wildcard and every set field must agree, so a group whose conditions are
                    // empty or all exclusions filters the argument out.
                    return ca.ConditionGroup.Conditions.Any(c =>
                        {
                            if (!c.IsExclusion)
                            {
                                if (c.ControllerIdentifier is int contrIdCond      && contrIdCond != controllerId)  { return false; }
                                if (c.Application is int appCond                   && appCond     != application)   { return false; }
                                if (c.Branch is int brCond                         && brCond      != branch)        { return false; }
                                // Major and minor bounds are checked as one combined version: the
                                // minor bound applies only when the major equals the bound's major,
                                // so with a from-bound of 1.5, firmware 2.0 matches.
                                if (c.SwVersionMajorFrom is int swMajorFromCond    && swMajorFromCond > major)      { return false; }
                                if (c.SwVersionMinorFrom is int swMinorFromCond    && (c.SwVersionMajorFrom == null || c.SwVersionMajorFrom == major) && swMinorFromCond > minor)      { return false; }
                                // Example for an upper bound of 2.3: firmware 2.4 fails the minor
                                // test because the majors are equal and 3 < 4, firmware 3.0 fails
                                // the major test, and firmware 1.9 passes because the minor bound
                                // is skipped for a different major.
                                if (c.SwVersionMajorTo is int swMajorToCond        && swMajorToCond < major)        { return false; }
                                if (c.SwVersionMinorTo is int swMinorToCond        && (c.SwVersionMajorTo == null || c.SwVersionMajorTo == major) && swMinorToCond < minor)        { return false; }
                                return true;
                            }
                            // Exclusion conditions never count as a positive match here; the
                            // second Any handles them.
                            return false;
                        }) && !ca.ConditionGroup.Conditions.Any(c =>
                        {
                            // Same field tests as above, but a match here removes the argument.
                            if (c.IsExclusion)
                            {
                                if (c.ControllerIdentifier is int contrIdCond      && contrIdCond != controllerId)  { return false; }
                                if (c.Application is int appCond                   && appCond     != application)   { return false; }
                                if (c.Branch is int brCond                         && brCond      != branch)        { return false; }
                                if (c.SwVersionMajorFrom is int swMajorFromCond    && swMajorFromCond > major)      { return false; }
                                if (c.SwVersionMinorFrom is int swMinorFromCond    && (c.SwVersionMajorFrom == null || c.SwVersionMajorFrom == major) && swMinorFromCond > minor)      { return false; }
                                if (c.SwVersionMajorTo is int swMajorToCond        && swMajorToCond < major)        { return false; }
                                if (c.SwVersionMinorTo is int swMinorToCond        && (c.SwVersionMajorTo == null || c.SwVersionMajorTo == major) && swMinorToCond < minor)        { return false; }
                                return true;
                            }
                            return false;
                        });
                })
                .ToArray()
                .Select(ca => new Controller.Common.Command((CommandNumber)ca.Command, (uint)ca.Argument) { Name = ca.Name });

            // Applied lazily: the access checks run only when the ToList below enumerates the
            // sequence.
            if (skipCommandsWithoutAccessRights)
            {
                output = output.Where(ca =>
                {
                    var command = configuration.CommandsDescription.FindCommand((int)ca.Number);
                    // A command number missing from the controller's commands description is
                    // dropped, as is one the user has no write right for.
                    return command != null && connection.UserAccessManager.HasAccessRightToWrite(command);
                });
            }

            // Materializes the result so the caller gets its own list and the access checks above
            // run once.
            return output.ToList();
        }

        /// <summary>
        /// True only when a single entry matches both the controller type and the client name, the
        /// name compared exactly and case-sensitively.
        /// </summary>
        public static bool IsLegitimateConnection(string applicationName, ControllerType controllerType) =>
            LegitimateConnections.Any(legitimateConnection =>
                legitimateConnection.ControllerType   == controllerType
                && legitimateConnection.ClientIdentifier == applicationName);

        /// <summary>
        /// True when the controller type appears in any entry, whatever its client; a type listed
        /// nowhere yields false.
        /// </summary>
        public static bool IsRestricted(ControllerType controllerType) => LegitimateConnections.Any(legitimateConnection => legitimateConnection.ControllerType == controllerType);

        /// <summary>
        /// Deserializes the settings on every call without caching; a missing key, unreadable file
        /// or malformed XML all end in a default-constructed settings object, because every
        /// exception is swallowed.
        /// </summary>
        public static GlobalConnectionSettings GetGlobalConnectionSettings()
        {
            try
            {
                if (GlobalConnectionSettingsPath != null)
                {
                    using (var streamReader = new StreamReader(GlobalConnectionSettingsPath))
                    {
                        var serializer = new XmlSerializer(typeof(GlobalConnectionSettings));
                        return (GlobalConnectionSettings) serializer.Deserialize(streamReader);
                    }
                }
            }
            catch
            {
                // ignored
            }

            return new GlobalConnectionSettings();
        }

        /// <summary>
        /// Builds the manifest resource name from the fixed DataFiles prefix plus the file name and
        /// parses the stream as XML.
        /// </summary>
        private static XDocument GetDocumentFromResources(string fileName) =>
            XDocument.Load(typeof(DatabaseFacade).Assembly
                .GetManifestResourceStream("FenteVo.Communication.ConnectionManager.Database.DataFiles." + fileName));

        /// <summary>
        /// A missing attribute or the literal "all" gives null, which the checks in GetCommands
        /// treat as a wildcard; any other text must be an integer or int.Parse throws. For example
        /// br="all" leaves the branch unchecked, while br="3" requires branch 3.
        /// </summary>
        private static int? GetAttribute(XElement element, string attributeName)
        {
            var data = element.Attribute(attributeName)?.Value;
            if (data != null && data != "all")
            {
                return int.Parse(data);
            }
            return null;
        }

        private static List<CommandArgument> LoadCommandArguments()
        {
            try
            {
                // Both paths must be configured to use external files. Because LoadCommands is a
                // lazy iterator, the ToList inside the try makes parse failures during enumeration
                // fall back as well, so a partly read external file never yields a partial list.
                if (ContrSpecPath != null && CmdArgumentsPath != null)
                {
                    return LoadCommands(XDocument.Load(ContrSpecPath), XDocument.Load(CmdArgumentsPath)).ToList();
                }
            }
            catch
            {
                // ignored
            }
            // The fallback has no catch of its own, so a failure here escapes the Lazy loader.
            return LoadCommands(
                GetDocumentFromResources("CONTRSPEC.XML"),
                GetDocumentFromResources("CmdArguments.xml")
            ).ToList();
        }

        /// <summary>
        /// All CONTRSPEC groups are read before any cmdargument, so an argument can refer to any
        /// group by id whatever the file order. As an iterator, nothing is parsed until the caller
        /// enumerates.
        /// </summary>
        private static IEnumerable<CommandArgument> LoadCommands(XDocument contrSpecs, XDocument cmdArguments)
        {
            var conditionGroups = new List<ConditionGroup>();
            foreach (var specGroup in contrSpecs.Root.Elements("CONTRSPEC"))
            {
                conditionGroups.Add(CreateConditionGroup(specGroup));
            }
            foreach (var cmdArgument in cmdArguments.Root.Elements("cmdArgument".ToLower()))
            {
                var textualCommandArgument = CreateCommandArgument(cmdArgument, conditionGroups, out var newConditionGroup);
                if (textualCommandArgument == null)
                {
                    // Only the ushort overflow case reaches here, for argument values above 65535
                    // or negative; other parse errors propagate.
                    var name = cmdArgument.Attribute("name").Value;
                    Log.Warn($"Argument {name} in CmdArguments.xml was ignored because its \"argument\" parameter doesn't fit into 16 bits.");
                    continue;
                }
                // Combined groups are appended so that a later contrid equal to their joined name
                // finds them in the First lookup of CreateCommandArgument.
                if (newConditionGroup)
                {
                    conditionGroups.Add(textualCommandArgument.ConditionGroup);
                }
                yield return textualCommandArgument;
            }
        }

        /// <summary>
        /// Turns one CONTRSPEC element into a named group with one condition per BRANCH, all
        /// sharing the controller type. Single requires exactly one CONTROLLER and one CONDITION
        /// child and throws otherwise; with no BRANCH elements the group has no conditions and
        /// matches nothing in GetCommands.
        /// </summary>
        private static ConditionGroup CreateConditionGroup(XElement sourceElement)
        {
            var conditionGroup = new ConditionGroup()
            {
                Name       = sourceElement.Attribute("id").Value,
                Conditions = new List<Condition>()
            };
            var controllersElements = sourceElement.Elements("CONTROLLER").Single();
            var controllerType      = GetAttribute(controllersElements, "contrType".ToLower());
            var controllerElements  = controllersElements.Elements("CONDITION").Single();
            var branches            = controllerElements.Elements("BRANCH").ToArray();
            foreach (var branch in branches)
            {
                // swver packs major and minor as major*10+minor, so swver="15" with swverto="23"
                // becomes the range 1.5 to 2.3; a null attribute stays null through the lifted /
                // and % and leaves that bound unchecked.
                var swVer   = GetAttribute(branch, "swVer".ToLower());
                var swVerTo = GetAttribute(branch, "swVerTo".ToLower());
                conditionGroup.Conditions.Add(new Condition()
                {
                    ControllerIdentifier = controllerType,
                    Branch = GetAttribute(branch, "br"),

                    SwVersionMajorFrom = swVer / 10,
                    SwVersionMinorFrom = swVer % 10,
                    SwVersionMajorTo   = swVerTo / 10,
                    SwVersionMinorTo   = swVerTo % 10,

                    ConditionGroups = new List<ConditionGroup>()
                    {
                        conditionGroup
                    },
                });
            }
            return conditionGroup;
        }

        /// <summary>
        /// Reads name, cmd and argument, then resolves the contrspec ids listed under contrspecs.
        /// newConditionGroup is true only when a combined group is created, which the caller must
        /// add to the shared list.
        /// </summary>
        private static CommandArgument CreateCommandArgument(
            XElement sourceElement, IEnumerable<ConditionGroup> conditionGroups, out bool newConditionGroup)
        {
            CommandArgument textualCommandArgument = new CommandArgument()
            {
                Name    = sourceElement.Attribute("name").Value,
                Command = int.Parse(sourceElement.Attribute("cmd").Value)
            };
            // Assigned before the try because the out parameter must be set on the early null
            // return too.
            newConditionGroup = false;

            try
            {
                // ushort.Parse throws OverflowException for values outside 0..65535, which becomes
                // the null result; a non-numeric value throws FormatException, which is not caught
                // here.
                textualCommandArgument.Argument = ShiftToHighWord(ushort.Parse(sourceElement.Attribute("argument").Value));
            }
            catch (OverflowException)
            {
                return null;
            }
            // Each contrid is looked up by group name with First, which throws when no group has
            // that id.
            var controllerSpecs = sourceElement
                .Elements("contrSpecs".ToLower())
                .SelectMany(cs => cs.Elements("contrspec").Select(c => c.Attribute("contrid").Value))
                .Select(i => conditionGroups.First(g => g.Name == i))
                .ToArray();
            // With no contrspec the ConditionGroup stays null and the argument applies to every
            // controller.
            if (controllerSpecs.Length == 1)
            {
                textualCommandArgument.ConditionGroup = controllerSpecs.Single();
            }
            else if (controllerSpecs.Length > 1)
            {
                // Ids are joined in document order, so ids A and B give a group named "A,B" whose
                // conditions are the union of both groups' conditions, with Distinct removing
                // repeats.
                var groupName = string.Join(",", controllerSpecs.Select(g => g.Name));
                textualCommandArgument.ConditionGroup = controllerSpecs.SingleOrDefault(g => g.Name == groupName);
                if (textualCommandArgument.ConditionGroup == null)
                {
                    textualCommandArgument.ConditionGroup = new ConditionGroup()
                    {
                        Name       = groupName,
                        Conditions = controllerSpecs.SelectMany(g => g.Conditions).Distinct().ToList()
                    };
                    newConditionGroup = true;
                }
            }

            return textualCommandArgument;
        }

        /// <summary>
        /// Places the 16-bit argument in the upper half of an int, so 0x0012 becomes 0x00120000.
        /// Inputs of 0x8000 or more set the sign bit and give a negative int; the (uint) cast in
        /// GetCommands keeps the bit pattern in the default unchecked context, so 0x8000 ends up as
        /// 0x80000000.
        /// </summary>
        private static int ShiftToHighWord(ushort input) => input << 16;

        /// <summary>
        /// Each connection element supplies a controller type as a byte and a client name; a
        /// controller value outside 0..255 or a missing child throws, and the exception stays
        /// cached in the Lazy.
        /// </summary>
        private static List<LegitimateConnection> LoadLegitimateConnections() =>
            GetDocumentFromResources("LegitimateConnections.xml").Root.Elements("connection")
                .Select(i => new LegitimateConnection()
                {
                    ControllerType   = (ControllerType)byte.Parse(i.Element("controller").Value),
                    ClientIdentifier = i.Element("client").Value
                })
                .ToList();

        /// <summary>
        /// Maps each Item's Key, parsed as a byte, to its Value text.
        /// </summary>
        private static List<Module> LoadModules() =>
            GetDocumentFromResources("ModuleNames.xml").Root.Elements("Item")
                .Select(i => new Module()
                {
                    Type = byte.Parse(i.Element("Key").Value),
                    Name = i.Element("Value").Value
                })
                .ToList();

        private static List<ControllerDescription> LoadControllerDescriptions() =>
            GetDocumentFromResources("ProgrammableControllers.xml").Root.Element("controllers").Elements("controller")
                .Select(CreateDescription)
                .ToList();

        /// <summary>
        /// identification is optional, though SingleOrDefault throws if there are several; without
        /// it the three identification fields are null. configuration, firmware and programming are
        /// required, since a missing one makes the attribute access throw. Hex values drop their
        /// first two characters before parsing, so commstate="0x1A" gives 26. A numeric contrtype
        /// sets ControllerTypeValue, while the text "error" leaves it null and sets
        /// ControllerTypeError; trysooner counts by presence only.
        /// </summary>
        private static ControllerDescription CreateDescription(XElement controller)
        {
            var identification = controller.Elements("identification").SingleOrDefault();
            var configuration  = controller.Element("configuration");
            var firmware       = controller.Element("firmware");
            var programming    = controller.Element("programming");
            return new ControllerDescription()
            {
                ControllerType                    = (ControllerType)byte.Parse(controller.Attribute("id"   ).Value),
                Name                              = controller.Attribute("name").Value,
                CommunicationStateIdentification  = identification      == null ? (uint?)null : uint.Parse(identification.Attribute("commstate").Value.Substring(2), System.Globalization.NumberStyles.HexNumber),
                ControllerTypeValue               = identification      == null ? (ushort?)null : identification.Attributes("contrtype")
                                                                                                        .Select(a => ushort.TryParse(a.Value, out var contrType) ? (ushort?)contrType : (ushort?)null)
                                                                                                        .FirstOrDefault(),
                ControllerTypeError               = identification      == null ? (bool?)null : identification.Attributes("contrtype").Any(a => a.Value == "error"),
                ConfigurationAddressLow           = uint.Parse(configuration.Attribute("addresslow" ) .Value.Substring(2), System.Globalization.NumberStyles.HexNumber),
                ConfigurationAddressHigh          = uint.Parse(configuration.Attribute("addresshigh").Value.Substring(2), System.Globalization.NumberStyles.HexNumber),
                ConfigurationReconnectDelay       = int.Parse(configuration.Attribute("delay").Value),
                ConfigurationTryReconnectSooner   = configuration.Attributes("trysooner").Any(),
                FirmwareReconnectDelay            = int.Parse(firmware.Attribute("delay").Value),
                FirmwareTryReconnectSooner        = firmware.Attributes("trysooner").Any(),
                ProgrammingVersion                = int.Parse(programming.Attribute("version").Value),
            };
        }
    }
}
