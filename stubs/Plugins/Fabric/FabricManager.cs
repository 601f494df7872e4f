// Stand-in for Fabric's FabricManager: finds Fabric components by path (the names of the nested Fabric
// components joined with '_', e.g. "Audio_SFX_Boom") and loads/unloads audio prefabs under them.
using UnityEngine;

namespace Fabric
{
	public class FabricManager
	{
		private static readonly FabricManager instance = new FabricManager();

		public static FabricManager Instance
		{
			get { return instance; }
		}

		public static bool IsInitialised()
		{
			return true;
		}

		public Component GetComponentByName(string name)
		{
			foreach (Component component in Object.FindObjectsOfType<Component>())
			{
				if (PathOf(component) == name)
					return component;
			}
			return null;
		}

		/// <summary>
		/// Puts a loaded audio prefab under the component at targetPath; the instance loses its
		/// "(Clone)" suffix, so it is found as targetPath + "_" + prefab name.
		/// </summary>
		public void LoadAsset(GameObject asset, string targetPath)
		{
			Component target = GetComponentByName(targetPath);
			if (asset == null || target == null)
				return;
			if (asset.transform.parent != target.transform)
				asset.transform.SetParent(target.transform, false);
			asset.name = asset.name.Replace("(Clone)", string.Empty);
		}

		public void UnloadAsset(string path)
		{
			Component component = GetComponentByName(path);
			if (component != null)
				Object.Destroy(component.gameObject);
		}

		private static string PathOf(Component component)
		{
			string path = component.gameObject.name;
			for (Transform parent = component.transform.parent; parent != null; parent = parent.parent)
			{
				if (parent.GetComponent<Component>() == null)
					break;
				path = parent.gameObject.name + "_" + path;
			}
			return path;
		}
	}
}
