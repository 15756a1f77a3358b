namespace Rentetor
{
    /// <summary>
    /// Base of the project's assets.
    /// </summary>
    public abstract class RentetorScriptableObject : UnityEngine.ScriptableObject
    {
    }
}
