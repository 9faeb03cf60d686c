/*
 * A reward star that, once started, can announce its product cycle for experience and then, after
 * a delay, replaces itself with a particle effect.
 */
using UnityEngine;
using System.Collections;

public class ProductProgressCompleteRewardStar : MonoBehaviour
{
	public delegate void ProductLifeCycleDelegate(ProductLifeCycle plc);
	public static event ProductLifeCycleDelegate OnExperienceRewardStarInited;

	public ProductLifeCycle productLifeCycle;
	public float timeToDisappear = 1f;
	
	public bool eventForGetExp = true;
	
	public static string starEffPath = "prefabs/visual/expStarParticle";
	
	public void initStar()
	{
		// Skipped when no life cycle was attached, so no experience listener is called.
		if (eventForGetExp && OnExperienceRewardStarInited != null)
		{
			OnExperienceRewardStarInited(productLifeCycle);
		}
		StartCoroutine(genEffect());
	}
	IEnumerator genEffect()
	{
		yield return new WaitForSeconds(timeToDisappear);
		createStarEff(gameObject.transform.position);
		// Immediate destruction removes the star in the same frame that the particle spawns at its
		// last position.
		DestroyImmediate(gameObject);
	}
	
	public void createStarEff(Vector3 v)
	{
		GameObject g = (GameObject)Instantiate(Resources.Load(starEffPath));
		g.transform.position = v;
	}
}
