/*
 * Shows a card's back or front depending on whether the card's collider lies between the main
 * camera and targetFacePoint. Update casts a ray from the camera that stops at that point's
 * distance, and swaps the active RectTransform only when the result changes.
 */
using UnityEngine;

/// <summary>
/// ExecuteInEditMode makes Update run in the editor as well as in play mode.
/// </summary>
[ExecuteInEditMode]
public class BetterCardRotation : MonoBehaviour {

    public RectTransform CardFront;
    public RectTransform CardBack;
    
    public Transform targetFacePoint;
    public Collider col;
    
    bool showingBack = false;

    void Update()
    {
        RaycastHit[] hits = Physics.RaycastAll(Camera.main.transform.position, (targetFacePoint.position - Camera.main.transform.position).normalized, (targetFacePoint.position - Camera.main.transform.position).magnitude);
        bool shouldShowBack = false;
        foreach (var hit in hits)
        {
            if (hit.collider == col)
            {
                shouldShowBack = true;
            }
        }

        if (shouldShowBack != showingBack)
        {
            showingBack = shouldShowBack;

            if (showingBack)
            {
                CardFront.gameObject.SetActive(false);
                CardBack.gameObject.SetActive(true);
            }else{
                CardFront.gameObject.SetActive(true);
                CardBack.gameObject.SetActive(false);
            }
        }   
    }

}
