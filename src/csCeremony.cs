/*
 * Victory screen: shows the player's victory count and an info text, returns to the previous level
 * on button 999, and plays a firework's sound when its particle count has grown since the last
 * frame.
 */
using UnityEngine;

public class csCeremony : csMobileHelper {
    public ParticleSystem Tail;
    public ParticleSystem Bomb;
    public ParticleSystem Cracker;

    public Transform title;
    public Transform info;

    /// <summary>
    /// Particle counts from the previous frame, used to detect newly spawned particles.
    /// </summary>
    int nTail = 0;
    int nBomb = 0;
    int nCracker = 0;

    public override void Start() {
        base.Start();

        setText(title, string.Format(csText.get(csText.Type.VICTORY_CEREMONY), csGame.my.Victory));
        setText(info, csText.get(csText.Type.VICTORY_INFO));
    }

    public override bool OnClick(int idButton, object param) {
        switch (idButton) {
        case 999:       // Return
            csGame.ReturnLevel();
            return true;
        }

        return base.OnClick(idButton, param);
    }

    public override void Update() {
        if (bEffect) {
            if (nTail < Tail.particleCount)
                Tail.gameObject.audio.Play();
            nTail = Tail.particleCount;

            if (nBomb < Bomb.particleCount)
                Bomb.gameObject.audio.Play();
            nBomb = Bomb.particleCount;

            // The cracker sound restarts only on a jump of more than 10 particles, and only if the
            // clip is idle or past 0.1 s, so a steady stream does not restart it every frame.
            if (nCracker + 10 < Cracker.particleCount) {
                if (!Cracker.gameObject.audio.isPlaying || Cracker.gameObject.audio.time > .1f)
                    Cracker.gameObject.audio.Play();
            }
            nCracker = Cracker.particleCount;
        }
    }
}
