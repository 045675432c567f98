// Stand-in for Unity's rendering components: Camera, Renderer, Material, Light, TextMesh, Cursor.
// They keep their state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public enum CursorMode
	{
		Auto,
		ForceSoftware
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float orthographicSize = 5f;
		public bool orthographic;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

		// The enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled)
						return c;
				}
				return null;
			}
		}

		/// <summary>
		/// Read-only here and taken from the whole screen, where Unity's aspect can be set and
		/// follows the camera's pixel rect.
		/// </summary>
		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		// Screen point (pixels, origin bottom-left, z = distance) of a world point, through a plain perspective
		// or orthographic projection.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.InverseTransformPoint(position);
			float halfH = orthographic ? orthographicSize : p.z * System.MathF.Tan(fieldOfView * 0.5f * System.MathF.PI / 180f);
			if (halfH == 0f)
				halfH = 1e-6f;
			float x = p.x / (halfH * aspect), y = p.y / halfH;
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, p.z);
		}
	}

	public class Material : Object
	{
		Dictionary<string, object> mProperties = new Dictionary<string, object>();

		public Material(Material source)
		{
			name = source.name;
			mProperties = new Dictionary<string, object>(source.mProperties);
		}

		internal Material()
		{
		}

		internal override Object ShallowCopy()
		{
			return new Material(this);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color GetColor(string propertyName)
		{
			return mProperties.TryGetValue(propertyName, out object v) && v is Color c ? c : Color.white;
		}

		public void SetColor(string propertyName, Color value)
		{
			mProperties[propertyName] = value;
		}

		public Texture GetTexture(string propertyName)
		{
			return mProperties.TryGetValue(propertyName, out object v) ? v as Texture : null;
		}

		public void SetTexture(string propertyName, Texture value)
		{
			mProperties[propertyName] = value;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] mMaterials = { new Material { name = "Default-Material" } };
		bool mInstanced;

		internal override Object ShallowCopy()
		{
			Renderer r = (Renderer)base.ShallowCopy();
			r.mInstanced = false;
			return r;
		}

		/// <summary>
		/// Only checks enabled and active, where Unity reports whether any camera renders this
		/// renderer.
		/// </summary>
		public bool isVisible
		{
			get { return enabled && gameObject.activeInHierarchy; }
		}

		// Like Unity: reading material gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!mInstanced)
				{
					mMaterials = System.Array.ConvertAll(mMaterials, m => new Material(m) { name = m.name + " (Instance)" });
					mInstanced = true;
				}
				return mMaterials[0];
			}
			set { mMaterials[0] = value; mInstanced = true; }
		}

		public Material sharedMaterial
		{
			get { return mMaterials[0]; }
			set { mMaterials[0] = value; }
		}

		public Material[] materials
		{
			get
			{
				Material first = material;
				return (Material[])mMaterials.Clone();
			}
			set { mMaterials = value; mInstanced = true; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public static class Cursor
	{
		public static Texture2D CurrentTexture;

		/// <summary>
		/// Only records the texture; the hotspot and mode are ignored and no cursor changes, unlike
		/// Unity.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			CurrentTexture = texture;
		}
	}
}
