/*
 * Turns on the vignette in this object's post-processing Volume profile when the gravity action
 * fires, and turns it off when gravity exits. It listens to these actions only while the object is
 * enabled.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;


public class PostProcessingEffects : MonoBehaviour{

    
    Volume volume;
    Vignette vignette;

    private void OnEnable()
    {
        Actions.OnGravity += OnGravity;
        Actions.OnGravityExit += GravityEnd;
    }

    private void OnDisable()
    {
        Actions.OnGravity -= OnGravity;
        Actions.OnGravityExit -= GravityEnd;
    }

    private void Awake()
    {
        volume = GetComponent<Volume>();
    }


    // Start is called before the first frame update
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }

    private void OnGravity()
    {
        // Looks up the vignette again on each action instead of keeping it. The profile must
        // contain a Vignette override, because otherwise TryGet gives back null.
        volume.profile.TryGet(out vignette);
        vignette.active = true;
    }

    private void GravityEnd()
    {
        volume.profile.TryGet(out vignette);
        vignette.active = false;
    }
}
