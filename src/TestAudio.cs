/*
 * Loads an audio clip and a texture from Resources, plays the clip on a new AudioSource and shows
 * the texture on Target, then destroys the copy it instantiated of each; the loaded assets stay
 * in use.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestAudio: MonoBehaviour
{
    public RawImage Target;
    private void Start()
    {
        var clip = Resources.Load<AudioClip>("AssetBundles/Sounds/bgm/bgm_olaf_game");
        var clipCopy = Instantiate(clip);
        var audio = gameObject.AddComponent<AudioSource>();
        audio.clip = clip;
        audio.Play();
        // The true argument allows DestroyImmediate to destroy an asset rather than only a scene
        // object; only the copy goes, so the clip keeps playing.
        DestroyImmediate(clipCopy, true);

        var tex2D = Resources.Load<Texture2D>("AssetBundles/TestTexture2D/12");
        var tex2DCopy = Instantiate(tex2D);
        Target.texture = tex2D;
        DestroyImmediate(tex2DCopy, true);
    }
    // Update is called once per frame
    private void Update()
    {
    }
}
