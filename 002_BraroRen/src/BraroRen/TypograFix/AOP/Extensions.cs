/*
 * Adds two PostSharp aspects and some small extensions. WorkerThread queues the marked method's
 * body on the thread pool. AutoDisposable gives a class an IDisposable whose Dispose calls
 * TryDisposeFields on the instance, which walks the type and its base types and disposes each
 * AutoDispose-marked field value that implements IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using PostSharp.Laos;

namespace BraroRen.TypograFix.AOP
{
    [Serializable]
    public class WorkerThreadAttribute : OnMethodInvocationAspect
    {
        public override void OnInvocation(MethodInvocationEventArgs eventArgs)
        {
            // Proceed runs the original body later on a pool thread, and OnInvocation returns
            // right away without waiting for it.
            ThreadPool.QueueUserWorkItem(state => eventArgs.Proceed());
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class AutoDisposeAttribute : Attribute {}

    [Serializable]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class AutoDisposableAttribute : CompositionAspect
    {
        public override object CreateImplementationObject(InstanceBoundLaosEventArgs eventArgs)
        {
            // Each woven instance gets its own implementation object, which holds a reference back
            // to that instance.
            return new AutoDisposableImpl(eventArgs.Instance);
        }

        public override Type GetPublicInterface(Type containerType)
        {
            return typeof(IDisposable);
        }

        public override CompositionAspectOptions GetOptions()
        {
            return CompositionAspectOptions.GenerateImplementationAccessor;
        }
    }

    sealed class AutoDisposableImpl : IDisposable
    {
        readonly object _instance;

        public AutoDisposableImpl(object instance)
        {
            _instance = instance;
        }

        public void Dispose()
        {
            _instance.TryDisposeFields();
        }
    }

    public static class Extensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> forEach)
        {
            foreach (var instance in source)
                forEach(instance);
        }

        public static void TryUsing<T>(this T instance, Action<T> action)
        {
            try
            {
                action(instance);
            }
            finally
            {
                // This runs even when action throws, and values that are not IDisposable are left
                // alone.
                var disposable = instance as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        /// <summary>
        /// Yields first, then follow(first), and so on until follow returns null, so a null first
        /// yields nothing; for a type Derived this gives Derived, its base types, then Object.
        /// </summary>
        public static IEnumerable<T> Chain<T>(this T first, Func<T, T> follow)
            where T : class
        {
            var current = first;
            while (current != null)
            {
                yield return current;
                current = follow(current);
            }
        }


        public static void TryDisposeFields(this object instance)
        {
            instance.GetType()
                    .Chain(type => type.BaseType)
                    .SelectMany(type => type.GetFields(BindingFlags.NonPublic | BindingFlags.Public |     BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    .Where(fieldInfo => fieldInfo.GetCustomAttributes(typeof (AutoDisposeAttribute), false).OfType<AutoDisposeAttribute>().Any())
                    .Select(fieldInfo => fieldInfo.GetValue(instance))
                    .OfType<IDisposable>()
                    .ForEach(field => field.Dispose());
        }
    }
}
