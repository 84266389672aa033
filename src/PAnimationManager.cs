/*
 * Opens and closes the phone by switching the Animator to an open or close state and fading the
 * underlay at the same time. Two flags guard this: isAnimating is set while either coroutine runs,
 * and isPhoneOpen is set only once the animation finishes. Requests made mid-animation, or for the
 * state the phone is already in, are ignored. InGameCellphoneSystem reads both flags to block
 * swipes and page changes while the phone is closed or moving.
 */
using System.Collections;
using UnityEngine;

public class PAnimationManager : MonoBehaviour
{
    [SerializeField] private Animator PhoneAnimator;
    [SerializeField] private CanvasGroup PhoneUnderlayCanvasGroup;
    private bool isPhoneOpen = false;
    private bool isAnimating = false;

    public bool IsPhoneOpen
    {
        get { return isPhoneOpen; }
    }

    public bool IsAnimating
    {
        get { return isAnimating; }
    }

    void Awake()
    {

    }

    void Start()
    {

    }

    void Update()
    {

    }

    private IEnumerator FadeUnderlayOut()
    {
        float duration = 0.5f;
        float elapsedTime = 0f;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            // Alpha falls linearly over 0.5 seconds; at 0.25 seconds elapsed it is 0.5. After the
            // loop the object is deactivated and alpha is pinned to 0.
            PhoneUnderlayCanvasGroup.alpha = 1 - Mathf.Clamp01(elapsedTime / duration);
            yield return null;
        }
        PhoneUnderlayCanvasGroup.gameObject.SetActive(false);
        PhoneUnderlayCanvasGroup.alpha = 0;
    }

    private IEnumerator FadeUnderlayIn()
    {
        PhoneUnderlayCanvasGroup.gameObject.SetActive(true);

        float duration = 0.5f;
        float elapsedTime = 0f;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            PhoneUnderlayCanvasGroup.alpha = Mathf.Clamp01(elapsedTime / duration);
            yield return null;
        }
        PhoneUnderlayCanvasGroup.alpha = 1;
    }

    private IEnumerator OpenPhoneCoroutine()
    {
        // https://docs.unity3d.com/ScriptReference/Animator.CrossFade.html
        isAnimating = true;
        // Jumps to the start of the state on layer 0 with a zero-length transition, so no blend
        // from the previous state is shown.
        PhoneAnimator.CrossFade("OpenAnimation", 0, 0, 0);
        StartCoroutine(FadeUnderlayIn());

        // The crossfade applies on the next animator update, so the new state's length is read a
        // frame later.
        yield return null;
        // Waits for the full length of the state now playing; only after that do the flags allow
        // another open or close.
        yield return new WaitForSeconds(PhoneAnimator.GetCurrentAnimatorStateInfo(0).length);
        isAnimating = false;
        isPhoneOpen = true;
    }

    private IEnumerator ClosePhoneCoroutine() {
        isAnimating = true;
        PhoneAnimator.CrossFade("CloseAnimation", 0, 0, 0);
        StartCoroutine(FadeUnderlayOut());

        yield return null;
        yield return new WaitForSeconds(PhoneAnimator.GetCurrentAnimatorStateInfo(0).length);
        isAnimating = false;
        isPhoneOpen = false;
    }

    public void ClosePhone()
    {
        StopCoroutine(OpenPhoneCoroutine());
        StopCoroutine(ClosePhoneCoroutine());

        // Closing starts only from a fully open, idle phone, so repeated taps during the open
        // animation have no effect.
        if (isPhoneOpen && !isAnimating)
        {
            StartCoroutine(ClosePhoneCoroutine());
        }
    }

    public void OpenPhone()
    {
        StopCoroutine(OpenPhoneCoroutine());
        StopCoroutine(ClosePhoneCoroutine());

        if (!isPhoneOpen && !isAnimating)
        {
            StartCoroutine(OpenPhoneCoroutine());
        }
    }
}
