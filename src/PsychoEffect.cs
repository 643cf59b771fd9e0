/*
 * Feeds the material's CosTime a steadily growing value, (elapsed time plus a random whole-number
 * offset of 0 to 17) times EffectSpeed, with no cosine applied.
 */
using UnityEngine;

public class PsychoEffect : MonoBehaviour
{
  private float _startLifeTime;
  private float _lifeTime;
  public float EffectSpeed = 5f;

  private void Start()
  {
    this._lifeTime = 0.0f;
    this._startLifeTime = Random.Range(0, 18);
  }

  private void Update()
  {
    this._lifeTime += Time.deltaTime;
    this.GetComponent<MeshRenderer>().material.SetFloat("CosTime", (this._lifeTime + this._startLifeTime) * this.EffectSpeed);
  }
}
