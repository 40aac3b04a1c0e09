/*
 * Static helpers for a game's visual layer: hashing and GZip-plus-Base64 string packing, list
 * shuffling, reflection type searches, and bulk edits to renderers, canvases, layers and
 * transforms under a GameObject. Each helper is independent and shares no state. Most hierarchy
 * helpers accept a null object by returning early, and several log through LogUtil when nothing
 * matches. The compress and decompress pairs are inverses: a string must go through
 * GZipCompressString before GZipDecompressString can read it. Animator waiting runs as a More
 * Effective Coroutines routine and calls back once layer 0 finishes the named state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Linq;
using System.Reflection;

public static class Util {
	/// <summary>
	/// Hashes the string's bytes in the platform default encoding and returns 32 uppercase hex
	/// characters, since BitConverter prints uppercase pairs joined by hyphens that are then
	/// removed.
	/// </summary>
	public static string GetMd5EncryptStr(string encryptStr) {
		byte[] encryptBytes = System.Text.Encoding.Default.GetBytes(encryptStr); 
		MD5CryptoServiceProvider cryptoProvider = new MD5CryptoServiceProvider();
		byte[] bytes = cryptoProvider.ComputeHash(encryptBytes);
		return BitConverter.ToString(bytes).Replace("-", "");
	}

	/// <summary>
	/// 列表随机化
	/// </summary>
	/// <param name="lis"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public static List<T> DisorganizeListOrder<T>(List<T> lis)
	{
		if (lis == null)
		{
			return null;
		}
		// Builds the result by repeatedly picking a random remaining element and moving it across,
		// so the input list is left empty and the caller must use the returned list.
		List<T> retList = new List<T>();
		for (int i = lis.Count - 1; i >= 0; i--)
		{
			T item = lis[UnityEngine.Random.Range(0, lis.Count)];
			retList.Add(item);
			// Remove drops the first element equal to the picked one, which for duplicates may sit
			// at a different index but has the same value.
			lis.Remove(item);
		}
		return retList;
	}

    /// <summary>
    /// Starts from the parent, not the object itself, and walks upward to the first Canvas; returns
    /// -1 for a root object or when no ancestor has one.
    /// </summary>
    private static int GetFirstCanvasParentSortingOrder(GameObject obj) {
		Transform parent = obj.transform.parent;
		if (!parent) {
			return -1;
		}
        var c = parent.GetComponent<Canvas>();
        while (c == null) {
			parent = parent.parent;
			if (parent == null) {
				break;
			}
            c = parent.GetComponent<Canvas>();
            if(c != null) break;
        }
        if (c == null) return -1;
        return c.sortingOrder;
    }

    /// <summary>
    /// 通过RGB得到Color
    /// </summary>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public static Color GetColorByRGB(float r, float g, float b)
    {
        // Maps 0-255 channels to Unity's 0-1 range with alpha 1, e.g. (255, 128, 0) gives (1,
        // about 0.502, 0).
        return new Color(r / 255.0f, g / 255.0f, b / 255.0f);
    }

    /// <summary>
    /// 销毁gameobject
    /// </summary>
    /// <param name="obj"></param>
    public static void DestroyGameObject(GameObject obj)
    {
        List<GameObject> objList = new List<GameObject>();
        objList.Add(obj);
        DestroyGameObject(objList);
    }
    
    /// <summary>
    /// 销毁gameobject
    /// </summary>
    /// <param name="objList"></param>
    public static void DestroyGameObject(List<GameObject> objList)
    {
        if (objList == null || objList.Count == 0)
        {
            return;
        }
        var length = objList.Count;
        for (int i = 0; i < length; i++)
        {
            if (objList[i] == null)
            {   
                continue;
            }
            GameObject obj = objList[i];
            // Destroy only takes effect at the end of the frame, so detaching and deactivating
            // first removes the object from parent child lists and rendering immediately.
            obj.transform.SetParent(null);
            obj.SetActive(false);
            UnityEngine.Object.Destroy(objList[i]);
        }
    }

    /// <summary>
    /// float是否相等
    /// </summary>
    /// <param name="a"></param>
    /// <param name="number"></param>
    /// <returns></returns>
    public static bool CheckFloatEquals(float a, float number)
    {
        // Absolute tolerance of 1e-6, so 0.1f + 0.2f compares equal to 0.3f, but for large values
        // it acts like exact equality.
        return Math.Abs(a - number) < 0.000001f;
    }

    /// <summary>
    /// 字符串压缩
    /// </summary>
    /// <param name="rawString"></param>
    /// <returns></returns>
    public static string GZipCompressString(string rawString)
    {
        if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
        {
            return "";
        }
        else
        {
            // After Base64, '+', '/' and '=' are swapped for '.', '{' and '}', e.g. a tail of
            // "ab+/=" becomes "ab.{}"; GZipDecompressString reverses exactly this mapping.
            return Convert.ToBase64String(Compress(System.Text.Encoding.UTF8.GetBytes(rawString))).Replace('+', '.').Replace('/', '{').Replace('=', '}');
        }
    }

    /// <summary>
    /// 压缩
    /// </summary>
    /// <param name="rawData"></param>
    /// <returns></returns>
    private static byte[] Compress(byte[] rawData)
    {
        byte[] compressedData = null;
        using (var output = new MemoryStream())
        {
            // leaveOpen is true so the MemoryStream survives disposing the GZip stream; that
            // disposal flushes the final compressed block and trailer, which is why ToArray comes
            // after the inner using block.
            using (var gzip = new Ionic.Zlib.GZipStream(output, Ionic.Zlib.CompressionMode.Compress, true))
            {
                gzip.Write(rawData, 0, rawData.Length);
            }
            compressedData = output.ToArray();
        }
        return compressedData;
    }

    /// <summary>
    /// 字符串解压
    /// </summary>
    /// <param name="zippedString"></param>
    /// <returns></returns>
    public static string GZipDecompressString(string zippedString)
    {
        // An empty input maps to an empty result, mirroring GZipCompressString; malformed Base64
        // makes Convert.FromBase64String throw FormatException.
        if (string.IsNullOrEmpty(zippedString) || zippedString.Length == 0)
        {
            return "";
        }
        else
        {
            zippedString = zippedString.Replace('.', '+');
            zippedString = zippedString.Replace('{', '/');
            zippedString = zippedString.Replace('}', '=');

            var zippedData = Convert.FromBase64String(zippedString);
            return System.Text.Encoding.UTF8.GetString(Decompress(zippedData));
        }
    }

    /// <summary>
    /// 解压
    /// </summary>
    /// <param name="zippedData"></param>
    /// <returns></returns>
    private static byte[] Decompress(byte[] zippedData)
    {
        byte[] decompressedData = null;

        using (var input = new MemoryStream(zippedData))
        {
            using (var gzip = new Ionic.Zlib.GZipStream(input, Ionic.Zlib.CompressionMode.Decompress))
            {
                MemoryStream tempMs = new MemoryStream();
                byte[] bytesBuffer = new byte[1024];
                // Reads in 1024-byte chunks until Read returns 0, since the decompressed size is
                // not known in advance.
                while (true)
                {
                    int bytesRead = gzip.Read(bytesBuffer, 0, bytesBuffer.Length);
                    if (bytesRead <= 0)
                    {
                        break;
                    }
                    else
                    {
                        tempMs.Write(bytesBuffer, 0, bytesRead);
                    }
                }
                decompressedData = tempMs.ToArray();
                tempMs.Dispose();
                tempMs.Close();
                return decompressedData;
            }
        }
    }

    /// <summary>
    /// Returns null rather than an empty array for null or empty input.
    /// </summary>
    public static byte[] GetBytes(string s)
    {
        if(!string.IsNullOrEmpty(s))
        {
            return System.Text.Encoding.UTF8.GetBytes(s);
        }
        return null;
    }
    /// <summary>
    /// 获取一个类有哪些实例
    /// </summary>
    /// <param name="targetType"></param>
    /// <param name="assemblyName"></param>
    /// <returns></returns>
    public static List<Type> GetInterfaceList(Type targetType,string assemblyName = null) {
        // Returns every type assignable to targetType except targetType itself, so derived
        // interfaces and abstract classes are included.
        if (targetType == null) {
            return null;
        }
        //自己项目中的实现
        var interfaceList = (string.IsNullOrEmpty(assemblyName) ? targetType.Assembly : Assembly.Load(assemblyName)).GetTypes().Where(item => {
            return targetType.IsAssignableFrom(item) && targetType != item;
        }).ToList();
        return interfaceList;
    }

    /// <summary>
    /// 获取一个类的拥有某个特性的类
    /// </summary>
    /// <param name="targetAtt"></param>
    /// <param name="assemblyName"></param>
    /// <returns></returns>
    public static List<Type> GetAttributeList(Type targetAtt, string assemblyName = null) {
        if (targetAtt == null) {
            return null;
        }
        //自己项目中的实现
        var attributeList = (string.IsNullOrEmpty(assemblyName) ? targetAtt.Assembly : Assembly.Load(assemblyName)).GetTypes().Where(item => {
            // The false argument means only types that declare the attribute directly are
            // returned, not ones inheriting it from a base class.
            return item.GetCustomAttribute(targetAtt, false) != null;
        }).ToList();
        return attributeList;
    }

    /// <summary>
    /// 设置特效的层级
    /// </summary>
    public static void SetParticleSortingOrder(GameObject obj, int sortingOrder, bool includeChild = true) {
        if (obj == null) {
            return;
        }
        Renderer[] renderers;
        if (includeChild) {
            // Passing true includes inactive descendants, so hidden parts of an effect receive the
            // order too.
            renderers = obj.transform.GetComponentsInChildren<Renderer>(true);
        } else {
            renderers = obj.transform.GetComponents<Renderer>();
        }
        if (renderers.Length == 0) {
            LogUtil.LogError("设置粒子层级失败，" + obj.name + "下没有Renderer");
            return;
        }
        foreach (var r in renderers)
        {
            r.sortingOrder = sortingOrder;
        }
    }

    
    /// <summary>
    /// 设置特效的大小
    /// </summary>
    public static void SetParticleLocalScale(GameObject obj, Vector3 scale, bool includeChild = true) {
        if (obj == null) {
            return;
        }
        Transform[] transforms;
        if (includeChild) {
            transforms = obj.transform.GetComponentsInChildren<Transform>(true);
        } else {
            transforms = obj.transform.GetComponents<Transform>();
        }
        foreach (var t in transforms)
        {
            t.localScale = scale;
        }
    }


    /// <summary>
    /// 设置SpriteRenderer的层级
    /// </summary>
    public static void SetSpriteRendererSortingOrder(GameObject obj, int sortingOrder, bool includeChild = true) {
        if (obj == null) {
            return;
        }
        SpriteRenderer[] renderers;
        if (includeChild) {
            renderers = obj.transform.GetComponentsInChildren<SpriteRenderer>(true);
        } else {
            renderers = obj.transform.GetComponents<SpriteRenderer>();
        }
        if (renderers.Length == 0) {
            LogUtil.LogError("设置2d图片层级失败，" + obj.name + "下没有SpriteRenderer");
            return;
        }
        foreach (var r in renderers)
        {
            r.sortingOrder = sortingOrder;
        }
    }

    /// <summary>
    /// 设置MeshRenderer的层级
    /// </summary>
    public static void SetMeshRendererSortingOrder(GameObject obj, int sortingOrder, bool includeChild = true) {
        if (obj == null) {
            return;
        }
        MeshRenderer[] renderers;
        if (includeChild) {
            renderers = obj.transform.GetComponentsInChildren<MeshRenderer>(true);
        } else {
            renderers = obj.transform.GetComponents<MeshRenderer>();
        }
        if (renderers.Length == 0) {
            LogUtil.LogError("设置MeshRenderer图片层级失败，" + obj.name + "下没有MeshRenderer");
            return;
        }
        foreach (var r in renderers)
        {
            r.sortingOrder = sortingOrder;
        }
    }

	/// <summary>
	/// 获取v1到v2的顺时针的夹角
	/// </summary>
	/// <param name="v1"></param>
	/// <param name="v2"></param>
	/// <param name="n"></param>
	/// <returns></returns>
	public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
	{
		// Atan2 of the triple product against the dot product gives a signed angle in -180..180
		// without normalizing the inputs; e.g. v1 right, v2 forward, n up gives -90.
		return Mathf.Atan2(
			Vector3.Dot(n, Vector3.Cross(v1, v2)),
			Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// 获取特效持续时间
	/// 如果获取失败，返回-1
	/// </summary>
	/// <param name="go"></param>
	/// <returns></returns>
	public static float GetParticleSystemDuration(GameObject go) {
		if (go == null) {
			return -1;
		}
		float result = -1f;
		// Without includeInactive, only particle systems on active objects are measured.
		var particleSystems = go.transform.GetComponentsInChildren<ParticleSystem>();
		if (particleSystems.Length == 0) {
			LogUtil.LogError(go.name + "不是粒子");
			return -1f;
		}
		foreach (var particleSystem in particleSystems) {
			// One looping system means the whole effect has no end, so -1 is returned even if
			// other systems were already measured.
			if (particleSystem.main.loop) {
				return -1f;
			}
			if (particleSystem.emission.enabled) {
                // Each system lasts its start delay plus its emission duration plus the particle
                // lifetime, as the last particle emitted lives that long, e.g. delay 0.5,
                // duration 2, lifetime 3 gives 5.5; the effect's length is the largest such
                // value, and stays -1 if no system has emission enabled.
                float curDuration = particleSystem.main.startDelayMultiplier + particleSystem.main.duration + particleSystem.main.startLifetimeMultiplier;
				if (curDuration > result) {
					result = curDuration;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// 播放已经显示在场景中的特效
	/// </summary>
	/// <param name="particle"></param>
	public static void PlayParticleSystem(GameObject particle) {
		if (particle == null) {
			return;
		}
		// Only systems on active objects are found, which matches the requirement that the effect
		// is already shown.
		var particleSystems = particle.GetComponentsInChildren<ParticleSystem>();
		foreach (var particleSystem in particleSystems) {
			particleSystem.Play();
		}
	}

	/// <summary>
	/// 增加Canvas
	/// </summary>
	/// <param name="obj"></param>
	public static Canvas AddCanvas(GameObject obj, bool addGraphicRaycaster = true) {
		// An existing Canvas is returned as-is, without forcing enabled or override sorting; a
		// GraphicRaycaster is only ever added alongside a newly created Canvas.
		Canvas c = obj.GetComponent<Canvas>();
		if (c != null) {
			return c;
		}
		if (c == null) {
			c = obj.AddComponent<Canvas>();
			if (addGraphicRaycaster) {
				obj.AddComponent<GraphicRaycaster>();
			}
		}
		c.enabled = true;
		c.overrideSorting = true;
		return c;
	}

	/// <summary>
	/// 设置Canvas层级
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="sortingOrder"></param>
	/// <param name="addCanvasIfNeed"></param>
	public static void SetCanvasSortingOrder(GameObject obj, int sortingOrder, bool addCanvasIfNeed = true) {
		if (obj == null) {
			return;
		}
		// An inactive object is switched on while its canvas is configured and switched back off
		// afterward, so the caller's active state is preserved.
		bool activeBeforeSet = obj.activeSelf;
		if (!activeBeforeSet) {
			obj.SetActive(true);
		}
		// Without addCanvasIfNeed, only a Canvas the object already has is set.
		Canvas c = addCanvasIfNeed ? AddCanvas(obj) : obj.GetComponent<Canvas>();
		if (c != null) {
			// Repeated here because AddCanvas leaves a pre-existing Canvas untouched.
			c.enabled = true;
			c.overrideSorting = true;
			c.sortingOrder = sortingOrder;
		}

		if (!activeBeforeSet) {
			obj.SetActive(false);
		}
	}
    
	/// <summary>
	/// 移除Canvas和GraphicRaycaster组件
	/// </summary>
	/// <param name="obj"></param>
	public static void DestroyCanvas(GameObject obj) {
		if (obj == null) {
			return;
		}
		// Raycasters are destroyed before canvases because GraphicRaycaster requires a Canvas on
		// the same object.
		foreach (var ray in obj.GetComponents<GraphicRaycaster>()) {
			UnityEngine.Object.Destroy(ray);
		}
		foreach (var can in obj.GetComponents<Canvas>()) {
			UnityEngine.Object.Destroy(can);
		}
	}
    
	/// <summary>
	/// 销毁Component
	/// </summary>
	/// <param name="obj"></param>
	public static void DestroyComponent<T>(GameObject obj, bool recursion = false) where T : Component {
		if (obj == null) {
			return;
		}
		List<T> components = new List<T>();
		if (recursion) {
			// Includes obj itself but skips inactive descendants; Destroy is deferred, so the
			// components still exist until the frame ends.
			components = obj.GetComponentsInChildren<T>().ToList();
		} else {
			components = obj.GetComponents<T>().ToList();
		}
		foreach (var component in components) {
			UnityEngine.Object.Destroy(component);
		}
	}
    
	/// <summary>
	/// 设置层级
	/// </summary>
	/// <param name="obj"></param>
	public static void SetLayer(GameObject obj, string layName, bool recursion = true) {
		if (obj == null) {
			return;
		}
		List<Transform> components = new List<Transform>();
		if (recursion) {
			components = obj.GetComponentsInChildren<Transform>().ToList();
		} else {
			components = obj.GetComponents<Transform>().ToList();
		}
		foreach (var component in components) {
			// NameToLayer returns -1 for a name that isn't defined in the project's layer
			// settings.
			component.gameObject.layer = LayerMask.NameToLayer(layName);
		}
	}
	
	/// <summary>
	/// 获取在unity中可加载接口的路径
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public static string GetUnityRelativePath(string path) {
		if (string.IsNullOrEmpty(path)) {
			return "";
		}
		// The path must use the same forward-slash form as Application.dataPath, or "" is
		// returned.
		if (!path.Contains(Application.dataPath)) {
			return "";
		}
		// dataPath ends in "Assets", which Replace strips and the prefix restores: with dataPath
		// "/Proj/Assets", "/Proj/Assets/Art/a.png" becomes "Assets/Art/a.png".
		return ("Assets" + path.Replace(Application.dataPath, ""));
	}

	public static void HandleOnAnimatorComplete(Animator ani, string animatorName, Action onComplete = null) {
		// The routine runs on the shared Timing instance rather than on the animator's object, and
		// ends on its own.
		MEC.Timing.Instance.RunCoroutineOnInstance(Util.DoOnAnimatorComplete(ani, animatorName, onComplete));
	}
	
	public static IEnumerator<float> DoOnAnimatorComplete(Animator ani, string animatorName, Action onComplete) {
		float time = 0;
		// First phase waits for layer 0 to enter the named state, giving up with an error after
		// about one second of accumulated delta time.
		while (ani == null || !ani.GetCurrentAnimatorStateInfo(0).IsName(animatorName)) {
			if (ani == null || !ani.gameObject.activeInHierarchy) {
				yield break;
			}
			time += MEC.Timing.DeltaTime;
			if (time >= 1) {
				LogUtil.LogError("正在播放动画不是" + animatorName);
				yield break;
			}
			yield return MEC.Timing.DeltaTime;
		}
		// Second phase waits until normalizedTime reaches 1, i.e. one full pass of the state,
		// which a looping state also reaches after its first loop.
		while (ani == null || ani.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) {
			if (ani == null || !ani.gameObject.activeInHierarchy) {
				yield break;
			}
			yield return MEC.Timing.DeltaTime;
		}
		// onComplete runs only when the state finishes; if the animator is destroyed, deactivated
		// or never enters the state, it is never called.
		if (onComplete != null) {
			onComplete();
		}
	}
}
