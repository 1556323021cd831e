/*
 * Wraps an (object, EventArgs) callback in a delegate of any event's handler type, so one method
 * can subscribe to events whose handler types differ.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;

namespace branelor
{
    public class EventProxy
    {
        public static Delegate Create(EventInfo evt, Action<object, EventArgs> d)
        {
            var handlerType = evt.EventHandlerType;
            var eventParams = handlerType.GetMethod("Invoke").GetParameters();

            //lambda: (object x0, EventArgs x1) => d(x0, x1)
            var parameters = eventParams.Select(p => Expression.Parameter(p.ParameterType, "x")).ToArray();
            // Only the first two event parameters are forwarded, and their types must convert to
            // object and EventArgs or building the call throws.
            var body = Expression.Call(Expression.Constant(d), d.GetType().GetMethod("Invoke"), parameters[0], parameters[1]);
            var lambda = Expression.Lambda(body, parameters);

            return Delegate.CreateDelegate(handlerType, lambda.Compile(), "Invoke", false);
        }
    }
}
