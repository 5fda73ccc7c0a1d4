// Stand-in for the AutoMapper 4.2 surface that CommonMapper.cs is written against: the registry here serves
// AutoMapper only from 8.0, which has no ResolutionContext.MemberName nor Convert(ResolutionContext).
using System;
using System.Collections;
using System.Collections.Generic;

namespace AutoMapper
{
    /// <summary>
    /// Imitates the AutoMapper types the mappers use: a configuration records an optional converter
    /// per source and destination type pair, and the created Mapper applies it, copies same-named
    /// properties when there is none, and builds lists for IEnumerable destinations.
    /// </summary>
    public interface ITypeConverter<TSource, TDestination>
    {
        TDestination Convert(ResolutionContext context);
    }

    public class ResolutionContext
    {
        public object SourceValue { get; set; }
        public string MemberName { get; set; }
    }

    public interface IMappingExpression<TSource, TDestination>
    {
        void ConvertUsing(Func<TSource, TDestination> convert);
        void ConvertUsing(ITypeConverter<TSource, TDestination> converter);
    }

    public interface IMapperConfiguration
    {
        IMappingExpression<TSource, TDestination> CreateMap<TSource, TDestination>();
    }

    public interface IMapper
    {
        TDestination Map<TDestination>(object source);
        TDestination Map<TSource, TDestination>(TSource source);
    }

    public class MapperConfiguration : IMapperConfiguration
    {
        // A pair made without a converter maps to null here and is mapped property by property.
        private readonly Dictionary<Tuple<Type, Type>, Func<ResolutionContext, object>> maps =
            new Dictionary<Tuple<Type, Type>, Func<ResolutionContext, object>>();

        public MapperConfiguration(Action<IMapperConfiguration> configure)
        {
            configure(this);
        }

        public IMappingExpression<TSource, TDestination> CreateMap<TSource, TDestination>()
        {
            var key = Tuple.Create(typeof(TSource), typeof(TDestination));
            maps[key] = null;
            return new MappingExpression<TSource, TDestination>(convert => maps[key] = convert);
        }

        public IMapper CreateMapper()
        {
            return new Mapper(maps);
        }

        private class MappingExpression<TSource, TDestination> : IMappingExpression<TSource, TDestination>
        {
            private readonly Action<Func<ResolutionContext, object>> setConverter;

            public MappingExpression(Action<Func<ResolutionContext, object>> setConverter)
            {
                this.setConverter = setConverter;
            }

            public void ConvertUsing(Func<TSource, TDestination> convert)
            {
                setConverter(context => convert((TSource)context.SourceValue));
            }

            public void ConvertUsing(ITypeConverter<TSource, TDestination> converter)
            {
                setConverter(context => converter.Convert(context));
            }
        }
    }

    public class Mapper : IMapper
    {
        private readonly Dictionary<Tuple<Type, Type>, Func<ResolutionContext, object>> maps;

        internal Mapper(Dictionary<Tuple<Type, Type>, Func<ResolutionContext, object>> maps)
        {
            this.maps = maps;
        }

        public TDestination Map<TDestination>(object source)
        {
            return (TDestination)Map(source, source.GetType(), typeof(TDestination), null);
        }

        public TDestination Map<TSource, TDestination>(TSource source)
        {
            return (TDestination)Map(source, typeof(TSource), typeof(TDestination), null);
        }

        private object Map(object source, Type sourceType, Type destinationType, string memberName)
        {
            if (maps.TryGetValue(Tuple.Create(sourceType, destinationType), out var convert))
            {
                if (convert != null)
                    return convert(new ResolutionContext { SourceValue = source, MemberName = memberName });

                var destination = Activator.CreateInstance(destinationType);
                foreach (var dp in destinationType.GetProperties())
                {
                    var sp = sourceType.GetProperty(dp.Name);
                    if (!dp.CanWrite || sp == null || !sp.CanRead)
                        continue;
                    var value = sp.GetValue(source);
                    dp.SetValue(destination, sp.PropertyType == dp.PropertyType
                        ? value
                        : Map(value, sp.PropertyType, dp.PropertyType, dp.Name));
                }
                return destination;
            }

            if (destinationType.IsGenericType && destinationType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                && source is IEnumerable items)
            {
                var elementType = destinationType.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (var item in items)
                    list.Add(Map(item, item.GetType(), elementType, null));
                return list;
            }

            // An unconfigured pair throws InvalidOperationException in this stub, unlike
            // AutoMapper, which throws AutoMapperMappingException.
            throw new InvalidOperationException("No map from " + sourceType + " to " + destinationType);
        }
    }
}
