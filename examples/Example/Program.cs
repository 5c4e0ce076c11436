/*
 * Runs a short demonstration of the library. It serializes an Owner holding a Dog to text, prints
 * the text and reads it back through the same factory. It then takes the first multiple of 4 from
 * a range as a task, and posts three callbacks to a single-thread context before stopping it.
 * Last, it lets a faulted fire-and-forget task reach Application.Current.UnhandledException.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using GeneratedCommon.ApplicationModel;
using GeneratedCommon.Serialization;
using GeneratedCommon.Tasks;

namespace Example
{
    class Program
    {
        /// <summary>
        /// ComplexTypeInfo gives Dog discriminator 0, its position among Animal's known types, so a
        /// Pet field declared as Animal can be read back as a Dog.
        /// </summary>
        [KnownType(typeof(Dog))]
        class Animal
        {
            public string Name;
        }

        class Dog : Animal
        {
            public int Legs;
        }

        class Owner
        {
            public int Id;
            public List<string> Tags;
            public Animal Pet;
        }

        static async Task Main()
        {
            var factory = new SampleSerializerFactory();
            using (var serializer = factory.GetSerializer())
            {
                serializer.Serialize(new Owner { Id = 7, Tags = new List<string> { "a", "b" }, Pet = new Dog { Name = "Rex", Legs = 4 } });
                var full = serializer.Full;
                Console.Write(Encoding.UTF8.GetString(full.Array, full.Offset, full.Count));

                var back = (Owner)factory.GetDeserializer(full).Deserialize(typeof(Owner));
                // The cast to Dog holds only because the written discriminator made the
                // deserializer create a Dog and not an Animal.
                Console.WriteLine($"read back: Id={back.Id}, Tags={string.Join(",", back.Tags)}, Pet={back.Pet.GetType().Name} {back.Pet.Name} with {((Dog)back.Pet).Legs} legs");
            }

            // Range(1, 10) yields 1 to 10, and the first value passing x % 4 == 0 is 4, so the
            // task ends with "value 4".
            var first = new DelegateFirstToTaskObservable<int, string>(Observable.Range(1, 10), x => x % 4 == 0, x => "value " + x);
            Console.WriteLine("first multiple of 4: " + await first.Task);

            var context = new SingleThreadSynchronizationContext();
            for (var i = 1; i <= 3; i++)
            {
                context.Post(n => Console.WriteLine("callback " + n), i);
            }
            // The tests expect this form of Stop to return with the queue empty and each posted
            // callback run once.
            context.Stop(() => false);

            var reported = new TaskCompletionSource<Exception>();
            // The handler is attached before the fault is fired, because with no handler
            // ReportUnhandledException writes to standard error and the await below would never
            // end.
            Application.Current.UnhandledException += ex => reported.TrySetResult(ex);
            Task.FromException(new InvalidOperationException("fired and failed")).FireAndForget();
            // GetBaseException unwraps any exception around the report, down to the
            // InvalidOperationException.
            Console.WriteLine("reported: " + (await reported.Task).GetBaseException().Message);
        }
    }
}
