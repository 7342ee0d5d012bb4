/*
 * Flies a bonus object from one point to another over about one second: Show resets t, places and
 * activates the object, then each Update advances t by frame time, lerps its position, scales it
 * by the curve and hides it once t reaches 1.
 */
using UnityEngine;

public class HardMoneyBonus : MonoBehaviour 
{
    [SerializeField]
    private Transform bonusTransform;
    [SerializeField]
    AnimationCurve scaleCurve;


    float speed = 1f; 
    float maxScale = 2f;

    bool showing = false;
    float t = 0;
    Vector3 from;
    Vector3 to;

    private void Awake()
    {
        bonusTransform.gameObject.SetActive(false);
    }

    public void Show(Vector3 from, Vector3 to)
    {
        showing = true;
        this.from = from;
        this.to = to;
        this.t = 0;
        bonusTransform.position = from;
        bonusTransform.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (showing)
        {
            t += Time.deltaTime * speed;
            bonusTransform.position = Vector3.Lerp(from, to, t);
            // A curve value of 0.5 gives scale 1 + 0.5 × 2 = 2, applied equally on all axes.
            float scale = 1f + scaleCurve.Evaluate(t) * maxScale;
            bonusTransform.localScale = new Vector3(scale, scale, scale);
            if (t >= 1)
            {
                showing = false;
                bonusTransform.gameObject.SetActive(false);
            }
        }
    }
}
