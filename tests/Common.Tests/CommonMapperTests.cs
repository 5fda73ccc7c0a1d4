/*
 * Exercises the DTO mappers against the AutoMapper stub. The tests cover round trips between
 * objects with Guid and DateTime properties and DTOs with string properties, for single items and
 * sequences. They also cover the date converters' rules for empty text, Guid conversion of empty
 * and malformed ids, and GuidDTOMapper's id round trip. EntityMapper supplies the shared converter
 * configuration for three of the tests, and each test builds its own mapper, so no state passes
 * between them.
 */
using System;
using System.Linq;
using AutoMapper;
using Common.CommonMapper;
using Common.CommonMapper.Support;
using Common.Data.DTO;
using Common.Support.Extensions;
using Xunit;

namespace Common.Tests
{
    public class CommonMapperTests
    {
        public class Domain
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public DateTime Created { get; set; }
        }

        public class Dto
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Created { get; set; }
        }

        public class Entity
        {
            public Guid Id { get; set; }
            public DateTime DateCreated { get; set; }
            public DateTime? Closed { get; set; }
            public DateTime Due { get; set; }
        }

        public class EntityDto
        {
            public string Id { get; set; }
            public string DateCreated { get; set; }
            public string Closed { get; set; }
            public string Due { get; set; }
        }

        /// <summary>
        /// The Entity pair has no converter, so the stub maps it property by property and sends
        /// each property whose types differ through its registered pair, e.g. Due goes through the
        /// DateTime to string pair. Pairs are keyed on exact types, so DateTime? needs its own
        /// registrations beside DateTime.
        /// </summary>
        private class EntityMapper : BaseDTOMapper<Entity, EntityDto>
        {
            public EntityMapper()
                : base(new MapperConfiguration(cfg =>
                {
                    GuidMapping.Configure(cfg);
                    cfg.CreateMap<DateTime, string>().ConvertUsing(new DateTimeToStringConverter());
                    cfg.CreateMap<DateTime?, string>().ConvertUsing(new DateTimeToStringConverter());
                    cfg.CreateMap<string, DateTime>().ConvertUsing(new StringToDateTimeConverter());
                    cfg.CreateMap<string, DateTime?>().ConvertUsing(new StringToDateTimeConverter());
                    cfg.CreateMap<Entity, EntityDto>();
                    cfg.CreateMap<EntityDto, Entity>();
                }))
            {
            }
        }

        /// <summary>
        /// With DateTimeKind.Utc, the "o" text ends in Z, so the expected strings built by
        /// ToStandardizedString do not depend on the machine's time zone.
        /// </summary>
        private static readonly DateTime When = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);

        [Fact]
        public void SimpleMapperMapsBothWays()
        {
            var mapper = new SimpleMapper<Domain, Dto>();
            var domain = new Domain { Id = Guid.NewGuid(), Name = "n", Created = When };

            var dto = mapper.MapToDTO(domain);
            Assert.Equal(domain.Id.ToString(), dto.Id);
            Assert.Equal("n", dto.Name);
            Assert.Equal(When.ToStandardizedString(), dto.Created);

            var back = mapper.MapToDomain(dto);
            Assert.Equal(domain.Id, back.Id);
            Assert.Equal("n", back.Name);
            Assert.Equal(When, back.Created);

            // back was mapped from dto, so both items are expected to yield the same Id string,
            // and both Created values are expected to map back to When.
            var dtos = mapper.MapToDTO(new[] { domain, back }).ToList();
            Assert.Equal(new[] { dto.Id, dto.Id }, dtos.Select(x => x.Id));
            Assert.Equal(new[] { When, When }, mapper.MapToDomain(dtos).Select(x => x.Created));

            // SimpleMapper is expected to swallow bad text here, giving Guid.Empty and
            // default(DateTime) rather than throwing.
            var malformed = mapper.MapToDomain(new Dto { Id = "not a guid", Created = "not a date" });
            Assert.Equal(Guid.Empty, malformed.Id);
            Assert.Equal(default(DateTime), malformed.Created);
        }

        [Fact]
        public void BaseDTOMapperMapsThroughIDTOMapper()
        {
            IDTOMapper<Entity, EntityDto> mapper = new EntityMapper();
            var entity = new Entity { Id = Guid.NewGuid(), DateCreated = When, Closed = null, Due = When.AddDays(1) };

            var dto = mapper.MapToDTO(entity);
            Assert.Equal(entity.Id.ToString(), dto.Id);
            Assert.Null(dto.Closed);
            var back = mapper.MapToDomain(dto);
            Assert.Equal(entity.Id, back.Id);
            Assert.Equal(When, back.DateCreated);
            Assert.Null(back.Closed);
            Assert.Equal(entity.Due, back.Due);

            // Only entity gets a Closed value, so the sequence checks that each element is mapped
            // on its own: one string and one null, then When and null back.
            entity.Closed = When;
            var dtos = mapper.MapToDTO(new[] { entity, back }).ToList();
            Assert.Equal(new[] { When.ToStandardizedString(), null }, dtos.Select(x => x.Closed));
            Assert.Equal(new DateTime?[] { When, null }, mapper.MapToDomain(dtos).Select(x => x.Closed));
        }

        [Fact]
        public void StringToDateTimeConverterRules()
        {
            var mapper = new EntityMapper();
            var id = Guid.NewGuid().ToString();
            var due = When.ToStandardizedString();

            var created = mapper.MapToDomain(new EntityDto { Id = id, DateCreated = "", Closed = "", Due = due });
            Assert.InRange(created.DateCreated, DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.Null(created.Closed);

            // Both properties are DateTime, yet empty DateCreated gives the current time while
            // empty Due throws. The converter's rule therefore depends on the member name that the
            // stub passes in ResolutionContext, and the message and the wrapped FormatException
            // carry it.
            var error = Assert.Throws<Exception>(() => mapper.MapToDomain(new EntityDto { Id = id, DateCreated = due, Due = "" }));
            Assert.Equal("Member name: Due", error.Message);
            Assert.IsType<FormatException>(error.InnerException);

#pragma warning disable CS0618
            Assert.Equal(DateTime.MinValue, mapper.Map<string, DateTime>(""));
#pragma warning restore CS0618
        }

        [Fact]
        public void GuidMappingConvertsIds()
        {
            var mapper = new EntityMapper();
            // An empty Id is expected to produce a fresh non-empty Guid on each mapping, while a
            // malformed one throws instead of falling back.
            var dto = new EntityDto { Id = "", DateCreated = "", Due = When.ToStandardizedString() };

            var first = mapper.MapToDomain(dto).Id;
            Assert.NotEqual(Guid.Empty, first);
            Assert.NotEqual(first, mapper.MapToDomain(dto).Id);

            dto.Id = "not a guid";
            Assert.Throws<FormatException>(() => mapper.MapToDomain(dto));
        }

        [Fact]
        public void GuidDTOMapperRoundTrips()
        {
            var mapper = new GuidDTOMapper();
            var id = Guid.NewGuid();

            Assert.Equal(id, mapper.MapToDomainID(mapper.MapToDTOID(id)));
            Assert.Throws<FormatException>(() => mapper.MapToDomainID("not a guid"));
        }
    }
}
