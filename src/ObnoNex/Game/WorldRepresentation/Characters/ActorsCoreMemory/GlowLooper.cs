/*
 * Makes a renderer's material pulse by moving the alpha of one colour property back and forth
 * between a minimum and a maximum. Only one loop runs at a time: FullPower and RegularPower each
 * stop the previous coroutine before starting their own range. The loop needs myMaterial, so
 * InitComponent must run first, either automatically in OnEnable or by hand.
 */
using System.Collections;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
  public class GlowLooper : MonoBehaviour
  {

    public string colorProperty = "_Color";

    public float minRegularValue = 0.1f;
    public float maxRegularValue = 0.5f;
    /// <summary>
    /// Alpha change per second; at 0.5, going from 0.1 to 0.5 takes 0.8 seconds.
    /// </summary>
    public float speedRegularValue = 0.5f;

    public float minFullValue = 0.5f;
    public float maxFullValue = 0.8f;
    public float speedFullValue = 1f;

    public Renderer _renderer;

    private Material myMaterial;

    private Coroutine colorUpdate;

    public bool AutoInitComponent;
    public bool startAtFullPower;

    private void OnEnable()
    {
      if (AutoInitComponent)
      {
        InitComponent();
      }
    }

    public void InitComponent ()
    {
      // Reading Renderer.material gives this renderer its own material instance, so the pulse does
      // not change other renderers that share the material.
      myMaterial = _renderer.material;
      if (startAtFullPower)
      {
        FullPower();
      }
      else
      {
        RegularPower();
      }
    }

    public void FullPower ()
    {
      if (colorUpdate != null)
      {
        StopCoroutine(colorUpdate);
      }

      colorUpdate = StartCoroutine(GlowLoop(minFullValue, maxFullValue, speedFullValue));
    }

    public void RegularPower()
    {
      if (colorUpdate != null)
      {
        StopCoroutine(colorUpdate);
      }

      colorUpdate = StartCoroutine(GlowLoop(minRegularValue, maxRegularValue, speedRegularValue));
    }

    private void OnDisable ()
    {
      StopAllCoroutines();
    }

    /// <summary>
    /// The starting direction comes from the current alpha: at or above the maximum it falls,
    /// otherwise it rises. Switching from full range 0.5–0.8 at alpha 0.8 to regular range 0.1–0.5
    /// makes it fall into the new range. The RGB values are taken once at the start and kept.
    /// </summary>
    private IEnumerator GlowLoop (float minValue, float maxValue, float speed)
    {
      Color color = myMaterial.GetColor(colorProperty);
      float currentAlpha = color.a;
      bool increasing = true;
      if (currentAlpha >= maxValue)
      {
        increasing = false;
      }
      else if (currentAlpha <= minValue)
      {
        increasing = true;
      }

      while (true)
      {
        if (increasing == false)
        {
          currentAlpha -= Time.deltaTime * speed;
        }
        else
        {
          currentAlpha += Time.deltaTime * speed;
        }
        

        // Clamping keeps alpha within 0–1 even when the limits or a large frame step would
        // overshoot.
        currentAlpha = Mathf.Clamp01(currentAlpha);
        myMaterial.SetColor(colorProperty, new Color(color.r, color.g, color.b, currentAlpha));

        if (currentAlpha >= maxValue)
        {
          increasing = false;
        }
        else if (currentAlpha <= minValue)
        {
          increasing = true;
        }

        yield return null;
      }
     
    }
  }
}
