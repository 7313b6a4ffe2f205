/*
 * Base class and registry for converters between predefined value types and their string form. The
 * static constructor registers one instance of each mapper and indexes it by numeric id and by
 * exact Type. The three GetTypeMapper overloads look mappers up by id, Type or assembly-qualified
 * name and return null when nothing matches. Subclasses supply Parse and Serialize, which must be
 * inverses for values to round-trip.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GalraLio.Karvonite {
	internal abstract class PredefinedTypeMapper {
		private static Dictionary<int, PredefinedTypeMapper> mappersById;
		private static Dictionary<Type, PredefinedTypeMapper> mappersByType;
		private int id;
		private Type mappedType;

		internal abstract object Parse(string value);

		internal abstract string Serialize(object obj);

		static PredefinedTypeMapper() {
			mappersById = new Dictionary<int, PredefinedTypeMapper>();
			mappersByType = new Dictionary<Type, PredefinedTypeMapper>();
			Register(new BooleanMapper());
			Register(new ByteMapper());
			Register(new CharMapper());
			Register(new ColorMapper());
			Register(new DateTimeMapper());
			Register(new DecimalMapper());
			Register(new DoubleMapper());
			Register(new GuidMapper());
			Register(new Int16Mapper());
			Register(new Int32Mapper());
			Register(new Int64Mapper());
			Register(new PointMapper());
			Register(new RectangleMapper());
			Register(new SingleMapper());
			Register(new SizeMapper());
			Register(new StringMapper());
			Register(new TimeSpanMapper());
		}

		/// <summary>
		/// Ids are not checked here; only Register enforces their uniqueness.
		/// </summary>
		protected PredefinedTypeMapper(int id, Type mappedType) {
			if (mappedType == null) {
				throw new ArgumentNullException("mappedType");
			}
			this.id = id;
			this.mappedType = mappedType;
		}

		private static void Register(PredefinedTypeMapper typeMapper) {
			// A duplicate id or Type throws here during the static constructor, which reaches
			// callers as a TypeInitializationException and leaves the whole class unusable.
			if (PredefinedTypeMapper.mappersById.ContainsKey(typeMapper.id)) {
				throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "A type mapper with the id '{0}' already exists.", typeMapper.Id));
			}
			if (PredefinedTypeMapper.mappersByType.ContainsKey(typeMapper.MappedType)) {
				throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "A type mapper for '{0}' already exists.", typeMapper.MappedType.FullName));
			}
			PredefinedTypeMapper.mappersById.Add(typeMapper.Id, typeMapper);
			PredefinedTypeMapper.mappersByType.Add(typeMapper.MappedType, typeMapper);
		}

		internal static PredefinedTypeMapper GetTypeMapper(int id) {
			PredefinedTypeMapper typeMapper;
			PredefinedTypeMapper.mappersById.TryGetValue(id, out typeMapper);
			return typeMapper;
		}

		/// <summary>
		/// Matches exact types only, so Nullable&lt;int&gt; or a derived type finds nothing.
		/// </summary>
		internal static PredefinedTypeMapper GetTypeMapper(Type type) {
			PredefinedTypeMapper typeMapper;
			PredefinedTypeMapper.mappersByType.TryGetValue(type, out typeMapper);
			return typeMapper;
		}

		internal static PredefinedTypeMapper GetTypeMapper(string assemblyQualifiedName) {
			if (assemblyQualifiedName == null) {
				throw new ArgumentNullException("assemblyQualifiedName");
			}
			// Linear search comparing full assembly-qualified names, which include the assembly
			// version and culture, so a name from a different assembly version does not match.
			foreach (PredefinedTypeMapper mapper in PredefinedTypeMapper.mappersById.Values) {
				if (mapper.mappedType.AssemblyQualifiedName == assemblyQualifiedName) {
					return mapper;
				}
			}
			return null;
		}

		internal int Id {
			get {
				return this.id;
			}
		}

		internal Type MappedType {
			get {
				return this.mappedType;
			}
		}
	}
}
