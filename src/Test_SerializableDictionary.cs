/*
 * Builds a two-entry SerializableDictionary of ABC values, writes it with GameSerializer to
 * "yo.xml", then reads it back from DocumentRoot to round-trip the type; the result goes unused.
 */
using UnityEngine;
using System.Collections.Generic;

public class ABC{
	public int id;
	public string name;
	public List<bool> bools;
}

public class Test_SerializableDictionary : MonoBehaviour {
	// Use this for initialization
	void Start () {
		SerializableDictionary<string, ABC> testdic = new SerializableDictionary<string, ABC>();

		ABC a = new ABC();
		a.id = 0;
		a.name = "a1";
		a.bools=new List<bool>();
		testdic.Add("key1", a);
		
		ABC b = new ABC();
		b.id = 0;
		b.name = "a2";
		b.bools=new List<bool>();
		testdic.Add("key2", b);
		GameSerializer.SerializeObject(testdic ,"yo.xml");

		SerializableDictionary<string, ABC> sd = GameSerializer.DeserializeObject<SerializableDictionary<string, ABC>>(CrossPlatformManager.DocumentRoot() + "yo.xml");
	}

}
