/*
 * Provides AutoMapper-based mapping between domain and DTO types, with converters between DateTime
 * and string and between Guid and string. BaseDTOMapper builds one IMapper from the configuration
 * its subclass passes in, and routes both single-object and collection mapping through it. The
 * type converters and GuidMapping.Configure are pieces a configuration can register. GuidDTOMapper
 * converts identifiers outside AutoMapper through the IDTOIdentityMapper contract.
 */
using System;
using System.Collections.Generic;
using Common.Data.DTO;
using Common.Support.Extensions;

namespace Common.CommonMapper.Support
{
    public abstract class BaseDTOMapper<TDomainEntity, TDTOEntity> : IDTOMapper<TDomainEntity, TDTOEntity>
    {
        protected readonly AutoMapper.IMapper AutoMapper;

        protected BaseDTOMapper(AutoMapper.MapperConfiguration autoMapper)
        {
            // The IMapper is created once per instance and shared by all the Map methods, so the
            // configuration must already hold the maps for both directions.
            AutoMapper = autoMapper.CreateMapper();
        }

        public virtual TDTOEntity MapToDTO(TDomainEntity entity)
        {
            return AutoMapper.Map<TDTOEntity>(entity);
        }

        public virtual TDomainEntity MapToDomain(TDTOEntity entity)
        {
            return AutoMapper.Map<TDomainEntity>(entity);
        }

        /// <summary>
        /// AutoMapper maps collections element by element using the TDomainEntity-to-TDTOEntity
        /// map, so no separate collection map has to be configured.
        /// </summary>
        public virtual IEnumerable<TDTOEntity> MapToDTO(IEnumerable<TDomainEntity> entities)
        {
            return AutoMapper.Map<IEnumerable<TDTOEntity>>(entities);
        }

        public virtual IEnumerable<TDomainEntity> MapToDomain(IEnumerable<TDTOEntity> entities)
        {
            return AutoMapper.Map<IEnumerable<TDomainEntity>>(entities);
        }

        // The following exposes AutoMapper.IMapper methods as internal to make them accessible to this assembly for testing purposes only
        [Obsolete("This method is for testing only")]
        internal TResult Map<TInput, TResult>(TInput input)
        {
            return AutoMapper.Map<TInput, TResult>(input);
        }
    }

    public class DateTimeToStringConverter : AutoMapper.ITypeConverter<DateTime, string>, AutoMapper.ITypeConverter<DateTime?, string>
    {
        string AutoMapper.ITypeConverter<DateTime, string>.Convert(AutoMapper.ResolutionContext context)
        {
            var source = (DateTime)context.SourceValue;
            return source.ToStandardizedString();
        }

        string AutoMapper.ITypeConverter<DateTime?, string>.Convert(AutoMapper.ResolutionContext context)
        {
            var source = (DateTime?)context.SourceValue;
            // A null source yields null instead of a string.
            return source?.ToStandardizedString();
        }
    }

    public class GuidDTOMapper: IDTOIdentityMapper<Guid, string>
    {
        public Guid MapToDomainID(string id)
        {
            return id.ToGuid(false);
        }

        public string MapToDTOID(Guid id)
        {
            return id.ToString();
        }
    }

    public static class GuidMapping
    {
        public static void Configure(AutoMapper.IMapperConfiguration cfg)
        {
            // A null or empty id gets a fresh random Guid, so each such mapping creates a new
            // identity. Any other string goes through the Guid constructor, which throws
            // FormatException when the string is not a valid Guid.
            cfg.CreateMap<string, Guid>().ConvertUsing(src => string.IsNullOrEmpty(src) ? Guid.NewGuid() : new Guid(src));
            cfg.CreateMap<Guid, string>().ConvertUsing(src => src.ToString());
        }
    }
    
    public class StringToDateTimeConverter : AutoMapper.ITypeConverter<string, DateTime>, AutoMapper.ITypeConverter<string, DateTime?>
    {
        DateTime? AutoMapper.ITypeConverter<string, DateTime?>.Convert(AutoMapper.ResolutionContext context)
        {
            var source = (string)context.SourceValue;
            // Null and empty strings both map to null, so no parse is attempted for them.
            if (!string.IsNullOrEmpty(source))
            {
                return source.ToStandardizedDateTime();
            }

            return null;
        }

        DateTime AutoMapper.ITypeConverter<string, DateTime>.Convert(AutoMapper.ResolutionContext context)
        {
            var source = (string)context.SourceValue;
            // Empty source: with no member name the min-value default is returned, and for a
            // member named DateCreated the current-time default is returned. Any other member,
            // e.g. an empty DateModified, falls through to the normal parse below with the empty
            // string.
            if (string.IsNullOrEmpty(source))
            {
                if (string.IsNullOrEmpty(context.MemberName))
                    return source.ToStandardizedDateTimeDefaultMinValue();

                if (context.MemberName == "DateCreated")
                    return source.ToStandardizedDateTimeDefaultNow();
            }

            try
            {
                return source.ToStandardizedDateTime();
            }
            catch (Exception ex)
            {
                // Rewraps any parse failure so the message names the member being mapped, keeping
                // the original exception as InnerException.
                throw new Exception("Member name: " + context.MemberName, ex);
            }
        }
    }

    /// <summary>
    /// Converts identifiers between their domain and DTO forms in both directions, as GuidDTOMapper
    /// does for Guid and string.
    /// </summary>
    public interface IDTOIdentityMapper<TDomainIdentifier, TDTOIdentifier>
    {
        TDomainIdentifier MapToDomainID(TDTOIdentifier id);
        TDTOIdentifier MapToDTOID(TDomainIdentifier id);
    }
}
