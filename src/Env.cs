/*
 * Static paths and settings for the runtime. Writable locations derive from Unity's persistent
 * data path, with the platform separator appended.
 */
using System.IO;
using Debug = UnityEngine.Debug;
using UnityEngine;

public static class Env 
{
	public static string DirectorySeparatorChar = Path.DirectorySeparatorChar.ToString ();
	public static MOD mod = MOD.DEV;
	/// <summary>
	/// Computed once at type initialisation and always ending in a separator.
	/// </summary>
	public static string projectRoot = Application.dataPath + DirectorySeparatorChar;
	public static string LuaEncryptKey="LUA_ENCRYPT_KEY_PLACEHOLDER";
	private static string _dataPath;
    public static string dataPath {
		get {
			// Cached on first access; later reads reuse the same string.
			if (_dataPath == null) {
				_dataPath = Application.persistentDataPath + DirectorySeparatorChar;
			}
			return _dataPath;
		
		}
	}
    private static string _luaScriptPath;
    public static string luaScriptPath
    {
        get {
            if (_luaScriptPath == null)
            {
                _luaScriptPath = dataPath +"scripts"+ DirectorySeparatorChar;
            }
            return _luaScriptPath;
        }
    }

    /// <summary>
    /// Rebuilt on each access. With "/" as the separator this is persistentDataPath +
    /// "/build/prebuild/".
    /// </summary>
    public static string luaPrebuildDir {
		get {
            return dataPath + "build" + DirectorySeparatorChar + "prebuild" + DirectorySeparatorChar;
		}
	}

	public static string luaPackageDir {
		get {
            return dataPath +"build" + DirectorySeparatorChar +"packages"+ DirectorySeparatorChar;
		}
	}
}
