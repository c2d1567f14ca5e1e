/*
 * Adds tap reactions to a background scene. Tapping a totem shows its balloon, fades it in, and
 * fades it out again after two seconds. Tapping a leaf enables its position tween and disables it
 * after a per-leaf delay. OnEnable looks up the four balloons and four leaf tweens, so the click
 * handlers need the object to have been enabled first.
 */
using UnityEngine;
using System.Collections;

public class CUIBackground : MonoBehaviour
{
    Transform m_Totem1;
    Transform m_Totem2;
    Transform m_Totem3;
    Transform m_Totem4;
    TweenPosition m_Leaf1;
    TweenPosition m_Leaf2;
    TweenPosition m_Leaf5;
    TweenPosition m_Leaf6;

    // Use this for initialization
    void OnEnable()
    {
        m_Totem1 = this.transform.FindChild("Totem1").FindChild("Baloon");
        m_Totem2 = this.transform.FindChild("Totem2").FindChild("Baloon");
        m_Totem3 = this.transform.FindChild("Totem3").FindChild("Baloon");
        m_Totem4 = this.transform.FindChild("Totem4").FindChild("Baloon");
        m_Leaf1 = this.transform.FindChild("Leaf01").GetComponent<TweenPosition>();
        m_Leaf2 = this.transform.FindChild("Leaf02").GetComponent<TweenPosition>();
        m_Leaf5 = this.transform.FindChild("Leaf05").GetComponent<TweenPosition>();
        m_Leaf6 = this.transform.FindChild("Leaf06").GetComponent<TweenPosition>();
    }
    
    public void OnTotem1Click()
    {
        TouchtheTotem(m_Totem1);
    }
    public void OnTotem2Click()
    {
        TouchtheTotem(m_Totem2);
    }
    public void OnTotem3Click()
    {
        TouchtheTotem(m_Totem3);
    }
    public void OnTotem4Click()
    {
        TouchtheTotem(m_Totem4);
    }

    /// <summary>
    /// Each tap starts a new coroutine. The balloon object stays active after fading out; only its
    /// TweenAlpha is disabled.
    /// </summary>
    void TouchtheTotem(Transform Totem)
    {
        Totem.gameObject.SetActive(true);
        Totem.GetComponent<TweenAlpha>().enabled = true;
        Totem.GetComponent<TweenAlpha>().PlayForward();
        StartCoroutine(CoSleepBaloon(Totem.gameObject));
    }

    IEnumerator CoSleepBaloon(GameObject obj)
    {
        yield return new WaitForSeconds(2.0f);
        // The fade is given 0.5 s to reverse before the tween is switched off.
        obj.GetComponent<TweenAlpha>().PlayReverse();
        yield return new WaitForSeconds(0.5f);
        obj.GetComponent<TweenAlpha>().enabled = false;
    }

    public void OnLeaf1Click()
    {
        m_Leaf1.enabled = true;
        // Leaf delays are 1.2 s for leaf 1, 0.7 s for leaf 2, 1.0 s for leaf 5 and 0.5 s for leaf
        // 6. Disabling the tween stops the leaf where it is.
        StartCoroutine(CoSleepLeaf(m_Leaf1, 1.2f));
    }
    public void OnLeaf2Click()
    {
        m_Leaf2.enabled = true;
        StartCoroutine(CoSleepLeaf(m_Leaf2, 0.7f));
    }
    public void OnLeaf5Click()
    {
        m_Leaf5.enabled = true;
        StartCoroutine(CoSleepLeaf(m_Leaf5, 1.0f));
    }
    public void OnLeaf6Click()
    {
        m_Leaf6.enabled = true;
        StartCoroutine(CoSleepLeaf(m_Leaf6, 0.5f));
    }

    IEnumerator CoSleepLeaf(TweenPosition tween, float time)
    {
        yield return new WaitForSeconds(time);
        tween.enabled = false;
    }
}
