/*
 * Places, at each named grow place, the building stage that matches the player's level. Awake
 * registers the singleton, loads the stages for each grow place from the XML/EnviromentData
 * resource into a static dictionary, and maps each growPlace object by its name. InitEnvSystem or
 * updateEnvByLv stores the level and calls createEnvBuilding. That method keeps a placed building
 * whose name already matches the right stage and otherwise replaces it with a new instance of the
 * stage's model.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnviromentSystem : MonoBehaviour {
	
	public static EnviromentSystem _Instance;
	
	public GameObject[] growPlace;
	
	public static Dictionary<string,List<BuildingData>> EnviromentBuildingDatas = new Dictionary<string, List<BuildingData>>();
	public static Dictionary<string,GameObject> GrowPlaceDatas = new Dictionary<string, GameObject>();
	
	[HideInInspector]
	public int currentPlayerLv;
	
	// Use this for initialization
	void Awake () {
		if(FindObjectsOfType(typeof(EnviromentSystem)).Length >=2){
			Debug.LogWarning("More than 1 Enviroment system");
			DestroyImmediate(gameObject);
			return;
		}else{
			_Instance = this;	
		}
		
		initXML();
		initGrowPlaceTransform();
	}
	
	private void initXML(){
		TextAsset _ta = (TextAsset)Resources.Load("XML/EnviromentData");
		List<EnviromentBuildingData> _temp = new List<EnviromentBuildingData>(GameSerializer.DeserializeObject2<EnviromentBuildingData[]>(_ta.text));
		int _allSize = _temp.Count;
		
		for(int j=0; j<_allSize;j++){
			List<BuildingData> _bdList = new List<BuildingData>();
			int _size = _temp[j].buildingData.Length;
			for(int i = 0; i<_size; i++){
				_bdList.Add(_temp[j].buildingData[i]);
			}
			// Only the first entry for each grow place is kept; later entries with the same key
			// are skipped.
			if(!EnviromentBuildingDatas.ContainsKey(_temp[j].growPlace)){
				EnviromentBuildingDatas.Add(_temp[j].growPlace,_bdList);
			}
		}
	}
	
	private void initGrowPlaceTransform(){
		int _size = growPlace.Length;
		for(int i=0; i<_size; i++){
			GrowPlaceDatas[growPlace[i].name] = growPlace[i];
		}
	}
	
	public static void updateEnvByLv(int playerLv){
		_Instance.currentPlayerLv = playerLv;
		createEnvBuilding();
	}
	
	public static void InitEnvSystem(int playerLv){
		updateEnvByLv(playerLv);
	}
	
	public static void createEnvBuilding(){
		foreach(KeyValuePair<string,List<BuildingData>> entry in EnviromentBuildingDatas){
			int _size =entry.Value.Count;
			int _unlockIndex = -1;
			
			bool _alreadyExist = false;
			
			// Stages must be sorted by unlockLv, because the scan stops at the first locked one;
			// for example, stages at levels 1, 5 and 10 give index 1 at player level 7.
			for(int i=0;i<_size;i++){
				if(_Instance.currentPlayerLv >= entry.Value[i].unlockLv){
					_unlockIndex = i;
				}else{
					break;
				}
			}
			
			if(_unlockIndex!=-1){
				// GrowPlaceDatas must hold every grow place key from the XML, or this dictionary
				// lookup throws.
				if(GrowPlaceDatas[entry.Key].transform.childCount!=0){
					BuildingInfo _bi = GrowPlaceDatas[entry.Key].GetComponentInChildren<BuildingInfo>();
					// Instantiated copies get "(Clone)" added to the prefab name, so this matches
					// when buildingName equals the model's asset name.
					if(_bi.gameObject.name == entry.Value[_unlockIndex].buildingName+"(Clone)"){
						_alreadyExist = true;
					}else{
						DestroyImmediate(_bi.gameObject);
					}
				}
				
				if(!_alreadyExist){
					GameObject _g = (GameObject)Instantiate(Resources.Load(entry.Value[_unlockIndex].buildingModelPath));
					_g.transform.position = GrowPlaceDatas[entry.Key].transform.position;
					_g.transform.eulerAngles = GrowPlaceDatas[entry.Key].transform.eulerAngles;
					_g.transform.parent = GrowPlaceDatas[entry.Key].transform;
				}
			}
		}
	}
}
