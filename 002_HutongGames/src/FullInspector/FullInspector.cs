/*
 * Declares interfaces, a struct and an enum for inspector serialization, none with behavior of its
 * own. Implementers supply hooks around saving and loading, keep Unity object references under int
 * ids, expose saved state as key and value string lists, filter which properties and methods are
 * inspected, and provide ordering, metadata and editor access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FullInspector.Internal;

namespace FullInspector
{
	public interface IGraphMetadataItemPersistent
	{
		bool ShouldSerialize();
	}
}

namespace FullInspector
{
	public interface IInspectedMemberFilter
	{
		bool IsInterested(InspectedProperty property);

		bool IsInterested(InspectedMethod method);
	}
}

namespace FullInspector
{
	public interface IInspectorAttributeOrder
	{
		double Order
		{
			get;
		}
	}
}

namespace FullInspector
{
	/// <summary>
	/// Four hooks, each side of serialization and of deserialization having a before call and an
	/// after call.
	/// </summary>
	public interface ISerializationCallbacks
	{
		void OnBeforeSerialize();

		void OnAfterSerialize();

		void OnBeforeDeserialize();

		void OnAfterDeserialize();
	}
}

namespace FullInspector
{
	/// <summary>
	/// StoreObjectReference yields an int and RetrieveObjectReference takes an int id, so
	/// references travel as ints.
	/// </summary>
	public interface ISerializationOperator
	{
		UnityEngine.Object RetrieveObjectReference(int storageId);

		int StoreObjectReference(UnityEngine.Object obj);
	}
}

namespace FullInspector
{
	/// <summary>
	/// IsRestored can be set as well as read, and the key, value and reference lists can be
	/// replaced through their setters.
	/// </summary>
	public interface ISerializedObject
	{
		bool IsRestored
		{
			get;
			set;
		}

		string SharedStateGuid
		{
			get;
		}

		List<UnityEngine.Object> SerializedObjectReferences
		{
			get;
			set;
		}

		List<string> SerializedStateKeys
		{
			get;
			set;
		}

		List<string> SerializedStateValues
		{
			get;
			set;
		}

		void RestoreState();

		void SaveState();
	}
}

namespace FullInspector
{
	/// <summary>
	/// Wraps a single fiGraphMetadata reference; copies of this struct share that reference.
	/// </summary>
	public struct fiGraphMetadataChild
	{
		public fiGraphMetadata Metadata;
	}
}

namespace FullInspector
{
	public interface fiICollectionAttributeProvider
	{
		IEnumerable<object> GetAttributes();
	}
}

namespace FullInspector
{
	public interface fiIPersistentMetadataProvider
	{
		System.Type MetadataType
		{
			get;
		}

		void RestoreData(fiUnityObjectReference target);

		void Reset(fiUnityObjectReference target);
	}
}

namespace FullInspector
{
	public interface fiISerializerMetadata
	{
		Guid SerializerGuid
		{
			get;
		}

		System.Type SerializerType
		{
			get;
		}

		System.Type[] SerializationOptInAnnotationTypes
		{
			get;
		}

		System.Type[] SerializationOptOutAnnotationTypes
		{
			get;
		}
	}
}

namespace FullInspector
{
	/// <summary>
	/// AND is 0, so an unset operator means AND.
	/// </summary>
	public enum fiLogicalOperator
	{
		AND,
		OR
	}
}

namespace FullInspector
{
	public interface fiSettingsProcessor
	{
		void Process();
	}
}

namespace FullInspector
{
	public interface tkContextLabelRequest
	{
		GUIContent Label
		{
			get;
			set;
		}
	}
}

namespace FullInspector
{
	public interface tkCustomEditor
	{
		tkControlEditor GetEditor();
	}
}

namespace FullInspector.Internal
{
	public interface fiIGraphMetadataStorage
	{
		void RestoreData(fiUnityObjectReference target);
	}
}

namespace FullInspector.Internal
{
	public interface fiILoadedSerializers
	{
		System.Type DefaultSerializerProvider
		{
			get;
		}

		System.Type[] AllLoadedSerializerProviders
		{
			get;
		}
	}
}

namespace FullInspector.Internal
{
	public interface fiIValueProxyAPI
	{
		object Value
		{
			get;
			set;
		}

		void SaveState();

		void LoadState();
	}
}
