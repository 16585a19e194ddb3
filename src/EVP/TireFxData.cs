/*
 * Plain data holder for one tire's effect state: the last marks renderer and particle emitter,
 * with counters for each.
 */
using UnityEngine;

namespace EVP
{
    public class TireFxData {
				public TireMarksRenderer lastRenderer;
				public int lastMarksIndex = -1;
				public float marksDelta = 0.0f;
				public TireParticleEmitter lastEmitter;
				public float lastParticleTime = -1;
				public float slipTime = 0.0f;
    }
}
