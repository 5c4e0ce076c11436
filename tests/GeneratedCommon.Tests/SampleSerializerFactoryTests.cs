/*
 * Checks the exact lines SampleSerializer writes for an object with an array, a list and a subtype
 * field, and that the deserializer rebuilds equal values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using GeneratedCommon.Serialization;
using Xunit;

namespace GeneratedCommon.Tests
{
    public class SampleSerializerFactoryTests
    {
        [KnownType(typeof(Dog))]
        public class Animal
        {
            public string Name;
        }

        public class Dog : Animal
        {
            /// <summary>
            /// Legs is a property, and ComplexTypeInfo lists fields before properties, so the
            /// inherited field Name is written before Legs.
            /// </summary>
            public int Legs { get; set; }
        }

        public class Owner
        {
            public int Id;
            public int[] Codes;
            public List<double> Scores;
            public Animal Pet;
        }

        [Fact]
        public void Serialize_WritesTheLinesTheFormatSays_AndTheyReadBackEqual()
        {
            var factory = new SampleSerializerFactory();
            var owner = new Owner { Id = 7, Codes = new[] { 3 }, Scores = new List<double> { 1.5, 2 }, Pet = new Dog { Name = "Rex", Legs = 4 } };
            using var serializer = factory.GetSerializer();

            serializer.Serialize(owner);
            var full = serializer.Full;

            var lines = Encoding.UTF8.GetString(full.Array, full.Offset, full.Count).Split(Environment.NewLine);
            // Each field is a key line and then its value. An array or list writes its count and
            // then its elements, as in "Codes", "1", "3". Pet writes "0", Dog's known-type
            // position, before its fields. 1.5 is formatted with the current culture, and the
            // trailing "" follows the last newline.
            Assert.Equal(new[] { "Id", "7", "Codes", "1", "3", "Scores", "2", 1.5.ToString(), "2", "Pet", "0", "Name", "Rex", "Legs", "4", "" }, lines);

            // The leading digit "0" under Pet makes the deserializer create a Dog.
            var back = (Owner)factory.GetDeserializer(full).Deserialize(typeof(Owner));
            Assert.Equal(7, back.Id);
            Assert.Equal(owner.Codes, back.Codes);
            Assert.Equal(owner.Scores, back.Scores);
            var dog = Assert.IsType<Dog>(back.Pet);
            Assert.Equal("Rex", dog.Name);
            Assert.Equal(4, dog.Legs);
        }
    }
}
