/// <summary>
/// Abstract contract for scene load and unload hooks, teardown, and validation of tweak data.
/// </summary>
public abstract class AbstractFTUE
{
	public abstract void SceneLoaded(string scene);

	public abstract void SceneUnloaded(string scene);

	public abstract void Destroy();

	protected abstract bool CheckTweak(Core.Json.ValidationData data);
}
