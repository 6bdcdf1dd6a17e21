/*
 * Shows toasts under a GameObject tagged "Toaster", which is found by tag on each static call, so
 * a toast raised when no such object exists is dropped. CreateToast instantiates and parents a
 * toast. Once more than six are listed, it queues the oldest one not already shrinking.
 * RemoveToast adds a toast to the removal list. Update shrinks each listed toast and destroys it
 * once it falls below 10 units.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Toaster : MonoBehaviour {
    private const byte MAX_TOAST_NUMBER = 6;

    public GameObject toastPrefab;

    private List<Toast> toasts = new List<Toast>();
    private List<Toast> toastsToRemove = new List<Toast>();

    void Update()
    {
        // Toasts are collected first and destroyed after the loop, because DestroyToast removes
        // them from the list being iterated.
        List<Toast> toDestroy = new List<Toast>();
        foreach (Toast toast in toastsToRemove)
        {
            LayoutElement image = toast.transform.GetChild(0).GetComponent<LayoutElement>();
            LayoutElement text = toast.transform.GetChild(1).GetChild(0).GetComponent<LayoutElement>();
            // global:: is needed because inside Toaster the name Toast also refers to the static
            // Toast methods.
            image.preferredHeight -= global::Toast.ANIMATION_SPEED * Time.deltaTime;
            text.preferredHeight = image.preferredHeight;
            if (image.preferredHeight < 10.0f)
            {
                toDestroy.Add(toast);
            }
        }

        foreach (Toast toast in toDestroy)
        {
            DestroyToast(toast);
        }
    }

    public static void Toast(string textKey)
    {
        Toast toast = CreateToast(textKey);
        if (toast != null)
        {
            toast.SetToast(textKey);
        }
    }

    public static void Toast(Sprite sprite, string textKey)
    {
        Toast toast = CreateToast(textKey);
        if (toast != null)
        {
            toast.SetToast(sprite, textKey);
        }
    }

    public static void RemoveToast(Toast toast)
    {
        GameObject instance = GameObject.FindWithTag("Toaster");
        if (instance != null)
        {
            Toaster toaster = instance.GetComponent<Toaster>();
            // The Contains check keeps a toast from being queued twice, for example when a click
            // and its expiring lifetime both ask for removal.
            if (toaster != null && !toaster.toastsToRemove.Contains(toast))
            {
                toaster.toastsToRemove.Add(toast);
                toast.grown = true;
            }
        }
    }

    public void DestroyToast(Toast toast)
    {
        toasts.Remove(toast);
        toastsToRemove.Remove(toast);
        Destroy(toast.gameObject);
    }


    private static Toast CreateToast(string name)
    {
        GameObject instance = GameObject.FindWithTag("Toaster");
        Toaster toaster = instance != null ? instance.GetComponent<Toaster>() : null;
        if (toaster != null)
        {
            Toast toast = Instantiate(toaster.toastPrefab).GetComponent<Toast>();
            toast.name = "Toast (" + name + ")";
            // SetParent keeps the world transform by default, so scale, rotation and position are
            // reset to local defaults here.
            toast.transform.SetParent(toaster.transform);
            RectTransform rect = toast.GetComponent<RectTransform>();
            rect.localScale = Vector3.one;
            rect.localRotation = Quaternion.identity;
            rect.localPosition = Vector3.zero;
            toaster.toasts.Add(toast);
            // Adding a seventh toast queues the first listed toast that is not already shrinking.
            if (toaster.toasts.Count > MAX_TOAST_NUMBER)
            {
                toaster.RemoveOldestToast();
            }
            return toast;
        }
        return null;
    }

    public void RemoveOldestToast()
    {
        // pointer advances inside the body. If every toast is already queued, the loop ends with
        // no change.
        for (byte pointer = 0; pointer < toasts.Count;)
        {
            Toast toast = toasts[pointer++];
            if (!toastsToRemove.Contains(toast))
            {
                RemoveToast(toast);
                return;
            }
        }
    }

    public void Localize()
    {
        foreach (Toast toast in toasts)
        {
            toast.Localize();
        }
    }
}
