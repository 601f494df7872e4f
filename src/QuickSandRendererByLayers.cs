/*
 * Extends the quicksand renderer to play a different hit particle per layer. The particle comes
 * from hitParticles by an index that starts at totalLayers minus one, drops with each hit, rises
 * with each regen and is reset by a silent layer change.
 */
using System.Collections.Generic;
using ObnoNex.Utils;
using UnityEngine;

public class QuickSandRendererByLayers : QuickSandRenderer
{
    public List<GameObject> hitParticles;

    private int currentHitParticle;

    public override void Init (params object[] initParameters)
    {
        base.Init(initParameters);
        currentHitParticle = totalLayers - 1;
    }

    public override void HitBlocker()
    {
        // Clamps the index into the list before use; with an empty list it ends at 0 and the range
        // checks below skip the particle.
        if(this.currentHitParticle >= this.hitParticles.Count)
        {
            this.currentHitParticle = this.hitParticles.Count - 1;
        }
        if (this.currentHitParticle < 0)
            this.currentHitParticle = 0;
        
        if (layersRegen > 0)
        {
            if (currentHitParticle < hitParticles.Count)
                LaunchParticle(hitParticles[currentHitParticle]);
            layersRegen--;
        }
        else
        {
            if(currentHitParticle < hitParticles.Count)
                LaunchParticle(hitParticles[currentHitParticle]);
            layersNonRegen--;
            if (layersNonRegen == 0)
                LaunchParticle(destroyEffectParticle);
        }

        AudioEventsBroadcaster.SendAudioEvent(this.removeAudioEvent, MasterSoundManager.EventOption.PLAY);

        if(layersRegen + layersNonRegen > 0)
            SetGraphicToShow();

        // With 3 total layers, successive hits use indexes 2, 1 and 0, and the index then stays at
        // 0.
        currentHitParticle --;
        if (currentHitParticle <= 0)
            currentHitParticle = 0;

        StopPreRegenerateEffect();
    }

    public override void RegenBlocker()
    {
        base.RegenBlocker();
        currentHitParticle++;
    }

    public override void SilentChangeOfLayers(int newLayers)
    {
        base.SilentChangeOfLayers(newLayers);
        // Matches the start rule: with 2 regenerating layers the next hit uses index 1.
        currentHitParticle = newLayers - 1;
    }
}
