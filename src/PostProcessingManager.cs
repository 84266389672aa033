/*
 * Turns on the Volume on the same GameObject in Awake. In Start, it enables chromatic aberration
 * in that Volume's profile at full intensity 1.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class PostProcessingManager : MonoBehaviour
{
    private Volume postProcessingVolume;

    void Awake()
    {
        // Get the volume component
        postProcessingVolume = GetComponent<Volume>();
        postProcessingVolume.enabled = true;
    }

    void Start()
    {
        ChromaticAberration chrom;
        postProcessingVolume.profile.TryGet<ChromaticAberration>(out chrom);
        chrom.active = true;
        chrom.intensity.value = 1f;
        
    }

    // Update is called once per frame
    void Update()
    {

    }
}
