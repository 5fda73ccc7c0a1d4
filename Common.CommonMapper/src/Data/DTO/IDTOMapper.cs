/*
 * Declares the two-way mapping contract between a domain type and its DTO type, for single objects
 * and for sequences.
 */
using System.Collections.Generic;

namespace Common.Data.DTO
{
    public interface IDTOMapper<TDomainEntity, TDTOEntity>
    {
        TDTOEntity MapToDTO(TDomainEntity entity);
        TDomainEntity MapToDomain(TDTOEntity entity);
        IEnumerable<TDTOEntity> MapToDTO(IEnumerable<TDomainEntity> entities);
        IEnumerable<TDomainEntity> MapToDomain(IEnumerable<TDTOEntity> entities);
    }
}
