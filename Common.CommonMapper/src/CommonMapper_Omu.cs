/*
 * Builds two-way object mappers between a domain type and a DTO type on ValueInjecter's shared
 * Mapper.Instance, copying like-named properties and converting Guid and DateTime members to and
 * from strings. The constructor registers one map for each direction, so a SimpleMapper must be
 * constructed before its Map methods are used, and the registrations live on the global instance
 * rather than in the object. Each map first copies properties whose names and types already match.
 * It then runs two LoopInjection subclasses that fill the like-named properties whose types
 * differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.Support.Extensions;
using Omu.ValueInjecter;

namespace Common.CommonMapper
{
    public class SimpleMapper<TDomain, TDTO> where TDomain : new() where TDTO : new()
    {
        public SimpleMapper()
        {
            // Domain-to-DTO map: the plain copy runs first, then the Guid-to-string and
            // DateTime-to-string injections fill the same-named members that the plain copy
            // skipped because their types differ.
            Mapper.Instance.AddMap((TDomain src) => {
                var res = new TDTO();
                res.InjectFrom(src);
                res.InjectFrom<IdentifierGuidToStringInjection>(src);
                res.InjectFrom<DateToStrInjection>(src);
                return res;
            });
            // DTO-to-domain map, the mirror of the one above: strings are turned back into Guid
            // and DateTime values after the plain copy.
            Mapper.Instance.AddMap((TDTO src) => {
                var res = new TDomain();
                res.InjectFrom(src);
                res.InjectFrom<IdentifierStringToGuidInjection>(src);
                res.InjectFrom<StrToDateInjection>(src);
                return res;
            });
        }

        public TDTO MapToDTO(TDomain domainObject)
        {
            // Resolves through the map registered in the constructor for TDomain, so the result is
            // a new TDTO rather than the input object.
            return Mapper.Instance.Map<TDTO>(domainObject);
        }

        public IEnumerable<TDTO> MapToDTO(IEnumerable<TDomain> domainObjects)
        {
            // Select is lazy, so each enumeration of the result maps every element again through
            // the registered map.
            return domainObjects.Select(x => MapToDTO(x));
        }

        public TDomain MapToDomain(TDTO dto)
        {
            return Mapper.Instance.Map<TDomain>(dto);
        }

        public IEnumerable<TDomain> MapToDomain(IEnumerable<TDTO> dtos)
        {
            return dtos.Select(x => MapToDomain(x));
        }
    }

    public class DateToStrInjection: Omu.ValueInjecter.Injections.LoopInjection
    {
        protected override bool MatchTypes(Type source, Type target)
        {
            // Only an exact DateTime source matches, so a DateTime? property is not converted by
            // this injection.
            return source == typeof(DateTime) && target == typeof(string);
        }
        protected override void SetValue(object source, object target, PropertyInfo sp, PropertyInfo tp)
        {
            var value = (DateTime)sp.GetValue(source);
            tp.SetValue(target, value.ToStandardizedString());
        }
    }
    public class StrToDateInjection : Omu.ValueInjecter.Injections.LoopInjection
    {
        protected override bool MatchTypes(Type source, Type target)
        {
            // Only a non-nullable DateTime target matches, so a string mapped onto a DateTime?
            // property is left untouched.
            return source == typeof(string) && target == typeof(DateTime);
        }
        protected override void SetValue(object source, object target, PropertyInfo sp, PropertyInfo tp)
        {
            var value = (string)sp.GetValue(source);
            tp.SetValue(target, value.ToStandardizedDateTimeSilently());
        }
    }
    public class IdentifierStringToGuidInjection: Omu.ValueInjecter.Injections.LoopInjection
    {
        protected override bool MatchTypes(Type source, Type target)
        {
            return source == typeof(string) && target == typeof(Guid);
        }
        protected override void SetValue(object source, object target, PropertyInfo sp, PropertyInfo tp)
        {
            var value = (string)sp.GetValue(source);
            tp.SetValue(target, value.ToGuid(true));
        }
    }
    public class IdentifierGuidToStringInjection : Omu.ValueInjecter.Injections.LoopInjection
    {
        protected override bool MatchTypes(Type source, Type target)
        {
            return source == typeof(Guid) && target == typeof(string);
        }
        protected override void SetValue(object source, object target, PropertyInfo sp, PropertyInfo tp)
        {
            var value = (Guid)sp.GetValue(source);
            // Guid.ToString() gives the default hyphenated "D" format.
            tp.SetValue(target, value.ToString());
        }
    }
}
