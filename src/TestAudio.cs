/*
 * Loads an audio clip and a texture from Resources, plays the clip on a new AudioSource and shows
 * the texture on Target, then destroys each loaded asset immediately.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestAudio: MonoBehaviour
{
    public RawImage Target;
    private void Start()
    {
        var clip = Resources.Load<AudioClip>("AssetBundles/Sounds/bgm/bgm_olaf_game");
        Instantiate(clip);
        var audio = gameObject.AddComponent<AudioSource>();
        audio.clip = clip;
        audio.Play();
        // The true argument allows DestroyImmediate to destroy an asset rather than only a scene
        // object.
        DestroyImmediate(clip, true);

        var tex2D = Resources.Load<Texture2D>("AssetBundles/TestTexture2D/12");
        Instantiate(tex2D);
        Target.texture = tex2D;
        DestroyImmediate(tex2D, true);
    }
    // Update is called once per frame
    private void Update()
    {
    }
}
