/*
 * Animates a lightning mesh: CosTime gets cos((time plus a random offset of 0 to 17) times
 * EffectSpeed), and the mesh flips half a turn at start, then spins once every eight seconds.
 */
using UnityEngine;

public class LightningEffect : MonoBehaviour
{
  private float _startLifeTime;
  private float _lifeTime;
  public float EffectSpeed = 5f;

  private void Start()
  {
    this._lifeTime = 0.0f;
    this._startLifeTime = Random.Range(0, 18);
    this.transform.RotateAroundLocal(this.transform.up, 3.141593f);
  }

  private void Update()
  {
    this._lifeTime += Time.deltaTime;
    this.GetComponent<MeshRenderer>().material.SetFloat("CosTime", Mathf.Cos((this._lifeTime + this._startLifeTime) * this.EffectSpeed));
    this.transform.RotateAroundLocal(this.transform.up, Time.deltaTime * 3.141593f / 4f);
  }
}
