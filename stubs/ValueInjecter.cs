// Stand-in for the ValueInjecter package (namespace Omu.ValueInjecter), which the registry here does not serve.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using Omu.ValueInjecter.Injections;

namespace Omu.ValueInjecter
{
    /// <summary>
    /// Imitates ValueInjecter: Mapper holds registered maps per type pair, and InjectFrom copies
    /// same-named properties of identical type.
    /// </summary>
    public class Mapper
    {
        public static readonly Mapper Instance = new Mapper();

        private readonly ConcurrentDictionary<Tuple<Type, Type>, Func<object, object>> maps =
            new ConcurrentDictionary<Tuple<Type, Type>, Func<object, object>>();

        public void AddMap<TSource, TResult>(Func<TSource, TResult> map)
        {
            maps[Tuple.Create(typeof(TSource), typeof(TResult))] = source => map((TSource)source);
        }

        public TResult Map<TResult>(object source)
        {
            // An unregistered pair throws KeyNotFoundException here, unlike ValueInjecter, which
            // creates the result and injects into it.
            return (TResult)maps[Tuple.Create(source.GetType(), typeof(TResult))](source);
        }
    }

    public static class InjectionExtensions
    {
        public static object InjectFrom(this object target, object source)
        {
            return target.InjectFrom<LoopInjection>(source);
        }

        public static object InjectFrom<TInjection>(this object target, object source)
            where TInjection : LoopInjection, new()
        {
            new TInjection().Inject(source, target);
            return target;
        }
    }
}

namespace Omu.ValueInjecter.Injections
{
    public class LoopInjection
    {
        internal void Inject(object source, object target)
        {
            foreach (var tp in target.GetType().GetProperties())
            {
                var sp = source.GetType().GetProperty(tp.Name);
                if (tp.CanWrite && sp != null && sp.CanRead && MatchTypes(sp.PropertyType, tp.PropertyType))
                    SetValue(source, target, sp, tp);
            }
        }

        protected virtual bool MatchTypes(Type source, Type target)
        {
            return source == target;
        }

        protected virtual void SetValue(object source, object target, PropertyInfo sp, PropertyInfo tp)
        {
            tp.SetValue(target, sp.GetValue(source));
        }
    }
}
