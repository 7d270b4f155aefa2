/*
 * Declares an internal interface that exposes one Type through its MetadataClassType property.
 */
using System;

namespace Newtonsoft.Json.Serialization
{
	internal interface IMetadataTypeAttribute
	{
		Type MetadataClassType { get; }
	}
}
