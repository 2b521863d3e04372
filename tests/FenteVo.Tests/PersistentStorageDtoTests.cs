/*
 * Checks that item DTOs keep their data through the BinaryFormatter round trip that the storage
 * client and server use. DtoKinds collects by reflection every concrete ItemDto subclass in the
 * DTO assembly except four, and Kinds feeds their names to the two theories. The first theory
 * fills every property Sample has a value for, adds a Group parent and compares each property
 * after the round trip; the second checks only type, Id and parents when version 9.0 is asked for.
 * The facts cover UpdateMe, where connection passwords go in each serialized form, and the checks
 * in DtoSelectPredicate's setter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using FenteVo.PersistentStorageModules.Dto;
using Xunit;

namespace FenteVo.Tests
{
    public class PersistentStorageDtoTests
    {
        // The project's own DTOs; those written here to fill gaps are left out.
        private static readonly Type[] DtoKinds = typeof(ItemDto).Assembly.GetTypes()
            .Where(t => t.IsSubclassOf(typeof(ItemDto)) && !t.IsAbstract)
            .Except(new[] { typeof(QuickConnectionDto), typeof(StyleDto), typeof(TemplateDto), typeof(TranslationUiDto) }).ToArray();

        /// <summary>
        /// Each case carries the type's Name, and the theories map it back with DtoKinds.Single,
        /// which throws if two kinds share a name.
        /// </summary>
        public static IEnumerable<object[]> Kinds => DtoKinds.Select(t => new object[] { t.Name });

        /// <summary>
        /// Serializes and reads back as the PS client and server do: BinaryFormatter with a
        /// ContextInfo, or plain (the stored form) when no context is given.
        /// </summary>
        private static T RoundTrip<T>(T item, ContextInfo context = null)
        {
            // One formatter both writes and reads, so the context the DTO sees while serializing
            // is also there while deserializing.
            var formatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.All, context));
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, item);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Returns a fixed value for each type it knows and null for all others, which the theory
        /// uses to skip those properties. Most values differ from their type's default, so a
        /// property the round trip drops fails the comparison; an enum takes its last declared
        /// value.
        /// </summary>
        private static object Sample(Type type)
        {
            if (type == typeof(string)) return "sample";
            if (type == typeof(bool)) return true;
            if (type == typeof(byte)) return (byte)7;
            if (type == typeof(int)) return 7;
            if (type == typeof(uint)) return 7u;
            if (type == typeof(DateTime)) return new DateTime(2021, 3, 4, 5, 6, 7);
            if (type == typeof(Guid)) return new Guid("0b0c0d0e-0000-4000-8000-000000000001");
            if (type == typeof(Version)) return new Version(2, 3);
            if (type.IsEnum) return Enum.GetValues(type).Cast<object>().Last();
            if (type == typeof(byte[])) return new byte[] { 1, 2, 3 };
            if (type == typeof(List<int>)) return new List<int> { 1, 2 };
            if (type == typeof(List<byte>)) return new List<byte> { 3, 4 };
            if (type == typeof(List<Version>)) return new List<Version> { new Version(1, 2) };
            if (type == typeof(List<SuppControllerId>)) return new List<SuppControllerId> { new SuppControllerId(1, 2, 3, new Version(4, 5)) };
            if (type == typeof(Resolution)) return new Resolution(640, 480);
            return null;
        }

        /// <summary>
        /// Turns values into something Equals can compare: a Resolution becomes width x high, e.g.
        /// "640x480", and any collection but a string becomes its items joined by commas, so byte[]
        /// { 1, 2, 3 } gives "1,2,3".
        /// </summary>
        private static object Comparable(object value)
        {
            var resolution = value as Resolution;
            if (resolution != null) return resolution.Width + "x" + resolution.High;
            return value is IEnumerable && !(value is string) ? string.Join(",", ((IEnumerable)value).Cast<object>()) : value;
        }

        [Theory]
        [MemberData(nameof(Kinds))]
        public void EveryDtoKindKeepsItsFieldsThroughTheClientAndServerSerialization(string kind)
        {
            var dto = (ItemDto)Activator.CreateInstance(DtoKinds.Single(t => t.Name == kind));
            // GetSetMethod() without arguments returns only a public setter, so a property with a
            // non-public setter is left out even when CanWrite is true.
            var properties = dto.GetType().GetProperties()
                .Where(p => p.CanWrite && p.GetSetMethod() != null && Sample(p.PropertyType) != null).ToList();
            foreach (var property in properties)
            {
                property.SetValue(dto, Sample(property.PropertyType));
            }
            dto.Parents.Add(CoreObjectType.Group, new List<Guid> { Guid.NewGuid() });

            var copy = RoundTrip(dto, new ContextInfo { WcfSerialization = true, DtoVersion = dto.MyVersion });

            Assert.Equal(dto.GetType(), copy.GetType());
            Assert.Equal(dto.Id, copy.Id);
            Assert.Equal(dto.Parents[CoreObjectType.Group], copy.Parents[CoreObjectType.Group]);
            // Fails a kind with no property Sample can fill, which would otherwise pass the loop
            // below without checking anything.
            Assert.NotEmpty(properties);
            foreach (var property in properties)
            {
                // The static Equals also copes with null on either side, and the message names the
                // kind and property that failed.
                Assert.True(Equals(Comparable(Sample(property.PropertyType)), Comparable(property.GetValue(copy))), kind + "." + property.Name);
            }
        }

        [Theory]
        [MemberData(nameof(Kinds))]
        public void EveryDtoKindReachesAClientThatAsksForANewerVersion(string kind)
        {
            var dto = (ItemDto)Activator.CreateInstance(DtoKinds.Single(t => t.Name == kind));
            dto.Parents.Add(CoreObjectType.Group, new List<Guid> { Guid.NewGuid() });

            // Only type, Id and parents are compared here, since the properties are left at their
            // defaults.
            var copy = RoundTrip(dto, new ContextInfo { WcfSerialization = true, DtoVersion = new Version(9, 0) });

            Assert.Equal(dto.GetType(), copy.GetType());
            Assert.Equal(dto.Id, copy.Id);
            Assert.Equal(dto.Parents[CoreObjectType.Group], copy.Parents[CoreObjectType.Group]);
        }

        [Fact]
        public void UpdateMeCopiesTheDataOfOneDtoIntoAnotherAndKeepsItsId()
        {
            var controller = new ControllerDto();
            var source = new ControllerDto { Name = "CU", WsvGroupId = Guid.NewGuid(), SynchronizeWithWsv = WsvSynchronization.Both };

            Assert.True(controller.UpdateMe(source));

            Assert.NotEqual(source.Id, controller.Id);
            Assert.Equal("CU", controller.Name);
            Assert.Equal(source.WsvGroupId, controller.WsvGroupId);
            Assert.Equal(WsvSynchronization.Both, controller.SynchronizeWithWsv);
        }

        [Fact]
        public void ConnectionPasswordsTravelToTheClientAndOnlyTheirIdsAreStored()
        {
            var passwordId = Guid.NewGuid();
            var connection = new ConnectionDto { Name = "Plant", UserPassword = new Password("user-pass") };
            // The access code goes in through SetEncryptData with its own Id, while the user
            // password is set through its property.
            connection.SetEncryptData(ConnectionDto.AccessCodeId, new Password("0042"), passwordId);

            var sent = RoundTrip(connection, new ContextInfo { WcfSerialization = true, DtoVersion = connection.MyVersion });
            // With the WCF context the plain passwords travel; without one the stored form keeps
            // only the password Id, and AccessCode reads back null.
            var stored = RoundTrip(connection);

            Assert.Equal("0042", sent.AccessCode.ToString());
            Assert.Equal("user-pass", sent.GetEncryptData()[ConnectionDto.UserPasswordId].ToString());
            Assert.Equal(passwordId, stored.GetEncryptId()[ConnectionDto.AccessCodeId]);
            Assert.Null(stored.AccessCode);
            Assert.True(new EncryptData(passwordId, new Password("0042")).Equals(connection.GetAll()[ConnectionDto.AccessCodeId]));
        }

        [Fact]
        public void DtoSelectPredicateTakesOnlyAFilterOverOneDtoKind()
        {
            var filter = new DtoSelectPredicate { TypePredicate = CoreObjectType.Controller, Predicate = new Func<ControllerDto, bool>(c => c.Name == "CU2") };
            var items = new[] { new ControllerDto { Name = "CU1" }, new ControllerDto { Name = "CU2" } };

            var selected = items.Where((Func<ControllerDto, bool>)filter.Predicate).ToList();

            Assert.Equal("CU2", selected.Single().Name);
            // The setter accepts a bool-returning Func over a concrete DTO kind: a Func over the
            // ItemDto base or one returning int throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => filter.Predicate = new Func<ItemDto, bool>(i => true));
            Assert.Throws<NotSupportedException>(() => filter.Predicate = new Func<ControllerDto, int>(c => 0));
        }
    }
}
