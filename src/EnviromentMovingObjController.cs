/*
 * Moves one spawned pedestrian or car through a list of waypoint objects and then destroys it.
 * initEnvMovingObj must run first: it places the object on waypoint 0 and starts the leg to
 * waypoint 1. On each leg the object turns toward the target through iTween, and walkTo sets its
 * speed and a time budget. Update then moves the object until that budget runs out and starts the
 * next leg. After the last waypoint it reports to EnviromentMovingObjSystem.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Waypoint list for one route, offered only once the player's level reaches unlockLv.
/// </summary>
[System.Serializable]
public class MovingPath{
	public GameObject[] movingPath;
	public int unlockLv;
}

public class EnviromentMovingObjController : MonoBehaviour {
	public MovingPath movingPath;
	
	private EnvMovingObjType envMovingObjType;
	private bool _isActive;
	
	private int currentPath;
	
	
	Hashtable _rotateHash;
	
	private float _movingTime;
	private Vector3 _targetPosDistance;
	private float _speed;
	
	public void initEnvMovingObj(EnvMovingObjType emot,MovingPath mp){
		envMovingObjType = emot;
		movingPath = mp;
		
		_rotateHash = iTween.Hash("time",.5);
		
		currentPath = 0;
		gameObject.transform.position = movingPath.movingPath[currentPath].transform.position;
		
		if(emot == EnvMovingObjType.Car){
			EnviromentCarInfo _ec = gameObject.GetComponent<EnviromentCarInfo>();
			if(_ec.carAudioClip!=null){
				AudioController.PlayMusic(_ec.carAudioSource,_ec.carAudioClip);
			}
		}
		
		// Routes need at least two waypoints, because the first leg targets index 1.
		currentPath++;
		activePath();
	}
	
	public void activePath(){
		Transform _target = movingPath.movingPath[currentPath].transform;
		lookAt(_target);
		walkTo(_target,_target);
		_isActive = true;
	}
	
	void onITweenMoveComplete(){
		if(currentPath<movingPath.movingPath.Length-1){
			currentPath++;
			activePath();
		}else{
			EnviromentMovingObjSystem.finishMotion(envMovingObjType);
			Destroy(gameObject);
		}
	}
	
	void lookAt(Transform t){
		_rotateHash["looktarget"] = t;
		iTween.LookTo(gameObject,_rotateHash);
	}
	void walkTo(Transform t,Transform lookAt){
		if(envMovingObjType == EnvMovingObjType.People){
			_speed = gameObject.GetComponent<SimpleWalkAgentComponent>().m_maxSpeed;
		}else if(envMovingObjType == EnvMovingObjType.Car){
			_speed = gameObject.GetComponent<EnviromentCarInfo>().maxSpeed;
		}
		
		// Travel time is the leg length divided by the speed; for example, waypoints 10 units
		// apart at speed 2 give 5 seconds.
		_movingTime = Mathf.Sqrt((movingPath.movingPath[currentPath-1].transform.position - movingPath.movingPath[currentPath].transform.position).sqrMagnitude) / _speed;
	}
	
	void Update(){
		if(_isActive){
			// Each axis steps on its own toward the target, by at most speed times frame time.
			gameObject.transform.position = new Vector3(Mathf.MoveTowards(gameObject.transform.position.x,movingPath.movingPath[currentPath].transform.position.x,Time.deltaTime*_speed)
				,Mathf.MoveTowards(gameObject.transform.position.y,movingPath.movingPath[currentPath].transform.position.y,Time.deltaTime*_speed)
				,Mathf.MoveTowards(gameObject.transform.position.z,movingPath.movingPath[currentPath].transform.position.z,Time.deltaTime*_speed));
			_movingTime-=Time.deltaTime;
			// When the time budget runs out, the leg counts as done; the next Update sees
			// _isActive false and advances to the next waypoint or finishes.
			if(_movingTime <=0){
				_isActive = false;
			}
		}else{
			onITweenMoveComplete();
		}
	}
}
