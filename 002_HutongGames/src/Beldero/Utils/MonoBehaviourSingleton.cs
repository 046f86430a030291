// The maker's MonoBehaviour singleton: Instance is the one T of the scene, created on first use when missing, as the
// class's [MonoBehaviourSingleton] attribute says (without one: not persistent, created when missing, active only).
using System;
using UnityEngine;

namespace Beldero.Utils
{
	[AttributeUsage( AttributeTargets.Class, Inherited = true )]
	public class MonoBehaviourSingletonAttribute: Attribute
	{
		/// <summary>
		/// The instance survives scene loads.
		/// </summary>
		public readonly bool persistent;
		/// <summary>
		/// A created instance is hidden from the hierarchy.
		/// </summary>
		public readonly bool hidden;
		/// <summary>
		/// A second instance removes itself.
		/// </summary>
		public readonly bool unique;

		/// <summary>
		/// Only an instance on an active object, enabled, counts; otherwise a deactivated one is kept.
		/// </summary>
		public bool OnlyActive { get; set; }
		/// <summary>
		/// Instance creates a new object when there is none.
		/// </summary>
		public bool AutoCreate { get; set; }

		public MonoBehaviourSingletonAttribute( bool persistent, bool hidden, bool unique )
		{
			this.persistent = persistent;
			this.hidden = hidden;
			this.unique = unique;
			OnlyActive = true;
			AutoCreate = true;
		}
	}

	public class MonoBehaviourSingleton<T>: MonoBehaviour where T: MonoBehaviourSingleton<T>
	{
		private static T _instance;
		private static MonoBehaviourSingletonAttribute _settings;

		private static MonoBehaviourSingletonAttribute settings
		{
			get
			{
				if( _settings == null )
				{
					_settings = (MonoBehaviourSingletonAttribute)Attribute.GetCustomAttribute( typeof( T ), typeof( MonoBehaviourSingletonAttribute ) )
						?? new MonoBehaviourSingletonAttribute( false, false, false );
				}
				return _settings;
			}
		}

		public static T Instance
		{
			get
			{
				if( _instance == null || settings.OnlyActive && !_instance.isActiveAndEnabled )
				{
					_instance = FindObjectOfType<T>();
					if( _instance == null && settings.AutoCreate )
					{
						GameObject go = new GameObject( typeof( T ).Name );
						if( settings.hidden )
						{
							go.hideFlags = HideFlags.HideInHierarchy;
						}
						_instance = go.AddComponent<T>();
					}
					if( _instance != null && settings.persistent )
					{
						DontDestroyOnLoad( _instance.gameObject );
					}
				}
				return _instance;
			}
		}

		protected virtual void Awake()
		{
			if( _instance == null )
			{
				_instance = (T)this;
			}
			else if( _instance != this && settings.unique )
			{
				Destroy( this );
			}
		}

		protected virtual void OnDestroy()
		{
			if( _instance == this )
			{
				_instance = null;
			}
		}
	}
}
