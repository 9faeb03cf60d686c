/*
 * Spawns background pedestrians and cars that walk unlocked routes, with a cap on the number
 * active for each kind; it acts as a scene singleton reached through _Instance. Start filters the
 * routes by player level. Then, every 5 seconds after a 1 second delay, it picks a person or a car
 * at random. createEnvMovingObj picks a random prefab and route, instantiates the prefab under
 * this object, raises the matching counter and hands the copy to an EnviromentMovingObjController.
 * That controller calls finishMotion when its route ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnviromentMovingObjSystem : MonoBehaviour {
	
	public MovingPath[] pplMovingPath;
	public MovingPath[] carMovingPath;
	
	private List<MovingPath> pplAvailableMovingPath = new List<MovingPath>();
	private List<MovingPath> carAvailableMovingPath = new List<MovingPath>();
	
	
	public InstanceGenerator instanceGenerator;
	public EnviromentCarGenerator enviromentCarGenerator;
	
	private List<GameObject> availableCar = new List<GameObject>();
	
	public static EnviromentMovingObjSystem _Instance;
	
	private int numOfPPLActive;
	public int maxmiumOfPPLActive = 5;
	
	private int numOfCarActive;
	public int maxmiumOfCarActive = 5;
	
	// Use this for initialization
	public void Awake () {
		// When more than one of these exists at Awake, this one is removed at once and never
		// registers as _Instance.
		if(FindObjectsOfType(typeof(EnviromentMovingObjSystem)).Length> 1){
			Debug.LogWarning("More than 1 EnviromentMovingObj system");
			DestroyImmediate(gameObject);
			return;
		}
		
		_Instance = this;
	}
	
	// Use this for initialization
	public void Start () {
		updateAvailableMovingPath();
		InvokeRepeating("checkCreateCustomer",1f,5f);
	}
	
	public void checkCreateCustomer(){
		// With ints, Random.Range excludes its upper bound, so _r is 0 or 1 with equal odds; if
		// the chosen kind is at its cap, this tick spawns nothing.
		int _r = Random.Range(0,2);
		if(_r == 0){
			if(numOfPPLActive < maxmiumOfPPLActive){
				createEnvMovingObj(EnvMovingObjType.People);
			}
		}else if(_r == 1){
			if(numOfCarActive < maxmiumOfCarActive){
				createEnvMovingObj(EnvMovingObjType.Car);
			}
		}
	}
	
	public void updateAvailableMovingPath(){
		
		for(int i=0; i<pplMovingPath.Length; i++){
			// A path unlocks when its level is at or below the player's level; for example,
			// unlockLv 3 is included from level 3.
			if(pplMovingPath[i].unlockLv <= GameData.CurrentPlayerData.playerLevel){
				pplAvailableMovingPath.Add(pplMovingPath[i]);
			}
		}
		
		
		for(int i=0; i<carMovingPath.Length; i++){
			if(carMovingPath[i].unlockLv <= GameData.CurrentPlayerData.playerLevel){
				carAvailableMovingPath.Add(carMovingPath[i]);
			}
		}
	}
	
	public void createEnvMovingObj(EnvMovingObjType emot){
		
		int _r=0;
		int _r2;
		
		GameObject _gameObj=null;
		MovingPath _mp = null;
		if(emot == EnvMovingObjType.People){
			if(pplAvailableMovingPath.Count<1){
				return;
			}
			_r = Random.Range(0,instanceGenerator.p_toBeGenerated.Length);
			_gameObj = instanceGenerator.p_toBeGenerated[_r];
			_r2 = Random.Range(0,pplAvailableMovingPath.Count);
			_mp = pplAvailableMovingPath[_r2];
		}else if(emot == EnvMovingObjType.Car){
			updateAvailableCarList();
			if(carAvailableMovingPath.Count<1 || availableCar.Count<1){
				return;
			}
			_r = Random.Range(0,availableCar.Count);
			_gameObj = availableCar[_r];
			
			_r2 = Random.Range(0,carAvailableMovingPath.Count);
			_mp = carAvailableMovingPath[_r2];
		}
		if(_mp!=null){
			GameObject _gameObj2 = (GameObject)Instantiate(_gameObj);
			_gameObj2.transform.parent = gameObject.transform;
			if(emot == EnvMovingObjType.People){
				// The copy's Customer component is turned off and its walk0 animation is
				// cross-faded in before the controller takes over.
				Customer _c = _gameObj2.GetComponent<Customer>();
				_c.enabled = false;
				
				Animation _a = _gameObj2.GetComponentInChildren<Animation>();
				_a.CrossFade("walk0");
				numOfPPLActive++;
			}else if(emot == EnvMovingObjType.Car){
				numOfCarActive++;
			}
			
			// The counter is raised before the controller starts, and finishMotion lowers it when
			// the route ends, so the cap counts live objects.
			_gameObj2.AddComponent<EnviromentMovingObjController>();
			EnviromentMovingObjController _emoc = _gameObj2.GetComponent<EnviromentMovingObjController>();
			_emoc.initEnvMovingObj(emot,_mp);
		}
		
	}
	
	public void updateAvailableCarList(){
		// Rebuilt on every car spawn, so cars follow the player's current level.
		availableCar.Clear();
		for(int i=0;i<enviromentCarGenerator.car.Length; i++){
			EnviromentCarInfo _eci = enviromentCarGenerator.car[i].GetComponent<EnviromentCarInfo>();
			if(_eci.unlockLv <= GameData.CurrentPlayerData.playerLevel){
				availableCar.Add(enviromentCarGenerator.car[i]);
			}
		}
	}
	
	public static void finishMotion(EnvMovingObjType emot){
		if(emot == EnvMovingObjType.People){
			_Instance.numOfPPLActive--;
		}else if(emot == EnvMovingObjType.Car){
			_Instance.numOfCarActive--;
		}
	}
}
