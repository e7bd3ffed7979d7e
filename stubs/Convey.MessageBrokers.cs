// Stand-in for Convey.MessageBrokers (not served). The message broker is not rebuilt:
// ConsoleBusPublisher is a plain publisher for a host to register; it writes each message to the
// console and keeps it.
using System.Text.Json;

namespace Convey.MessageBrokers
{
    public interface IBusPublisher
    {
        Task PublishAsync<T>(T message) where T : class;
    }

    public class ConsoleBusPublisher : IBusPublisher
    {
        public List<object> Messages { get; } = new List<object>();

        public Task PublishAsync<T>(T message) where T : class
        {
            Messages.Add(message);
            Console.WriteLine($"Published {typeof(T).Name}: {JsonSerializer.Serialize(message)}");
            return Task.CompletedTask;
        }
    }
}
