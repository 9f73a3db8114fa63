// Stand-in for the EventAggregator.Blazor package, which no registry here serves: the members that
// SharedFrontend and its apps call, written from those callers.
namespace EventAggregator.Blazor;

public interface IHandle<in TMessage>
{
    Task HandleAsync(TMessage message);
}

public interface IEventAggregator
{
    Task PublishAsync(object message);
    void Subscribe(object subscriber);
    void Unsubscribe(object subscriber);
}

/// <summary>
/// Delivers a published message to every subscriber that implements IHandle for its type (or a type
/// it derives from), in the order they subscribed.
/// </summary>
public class EventAggregator : IEventAggregator
{
    private readonly List<object> _subscribers = [];
    private readonly Lock _lock = new();

    public void Subscribe(object subscriber)
    {
        lock (_lock)
        {
            if (!_subscribers.Contains(subscriber))
                _subscribers.Add(subscriber);
        }
    }

    public void Unsubscribe(object subscriber)
    {
        lock (_lock)
            _subscribers.Remove(subscriber);
    }

    public async Task PublishAsync(object message)
    {
        object[] subscribers;
        lock (_lock)
            subscribers = _subscribers.ToArray();

        foreach (var subscriber in subscribers)
        {
            var handlers = subscriber.GetType().GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandle<>)
                            && i.GenericTypeArguments[0].IsInstanceOfType(message));
            foreach (var handler in handlers)
                await (Task)handler.GetMethod(nameof(IHandle<object>.HandleAsync))!.Invoke(subscriber, [message])!;
        }
    }
}
