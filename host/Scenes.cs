// The scenes that the game loads by name, built as Unity would load them from the project's scene files:
// just the named objects, tags and components that the code looks up there.
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public const string FIRST_SCENE = "splash";

	public static void Register()
	{
		Engine.RegisterScene("grenades", BuildGrenadeDemo);
	}

	// 002_part's grenade demo: a camera holding the grenades, each template and effect in the scene, and the ground.
	static void BuildGrenadeDemo()
	{
		GameObject vCamera = new GameObject("Main Camera", typeof(Camera));
		vCamera.tag = "MainCamera";
		vCamera.transform.position = new Vector3(0, 1.6f, 0);
		GameObject vGround = new GameObject("Ground", typeof(BoxCollider));
		vGround.GetComponent<BoxCollider>().size = new Vector3(200, 1, 200);
		vGround.transform.position = new Vector3(0, -0.5f, 0);
		Grenades vDemo = new GameObject("Grenades").AddComponent<Grenades>();
		foreach (FieldInfo vField in typeof(Grenades).GetFields())
		{
			GameObject vObject = new GameObject(vField.Name);
			vObject.transform.position = vCamera.transform.position + vCamera.transform.forward * 0.5f;
			if (vField.FieldType == typeof(GameObject))
			{
				if (vField.Name.EndsWith("Grenade"))
					vObject.AddComponent<Rigidbody>();
				vField.SetValue(vDemo, vObject);
			}
			else if (vField.FieldType == typeof(Texture2D))
				vField.SetValue(vDemo, new Texture2D(1, 1));
			else if (typeof(Component).IsAssignableFrom(vField.FieldType))
				vField.SetValue(vDemo, vObject.AddComponent(vField.FieldType));
		}
		vDemo.FlashbangGrenade.AddComponent<MeshRenderer>();
		vDemo.HoldPosition.transform.parent = vCamera.transform;
	}
}
