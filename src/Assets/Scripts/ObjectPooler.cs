/*
 * Creates numberOfObject inactive copies of a prefab in Start and hands out inactive ones on
 * request. When every copy is in use, it adds a new one to the pool.
 */
using System.Collections.Generic;
using UnityEngine;


public class ObjectPooler : MonoBehaviour{

    public GameObject pooledObject;
    public int numberOfObject;
    
    private List<GameObject> gameObjects;

    // Start is called before the first frame update
    void Start(){

        gameObjects = new List<GameObject>();

        for(int i = 0; i < numberOfObject; i++){
            GameObject obj = Instantiate(pooledObject);
            obj.SetActive(false);
            gameObjects.Add(obj);
        }

    }
    /// <summary>
    /// Needs Start to have filled the list first. It returns the first copy that is inactive in the
    /// hierarchy, still inactive, so the caller must position it and activate it. Deactivating a
    /// copy puts it back in the pool.
    /// </summary>
    public GameObject GetPooledGameobject(){

        foreach (var gameObj in gameObjects){
            if(!gameObj.activeInHierarchy){
                return gameObj;
            }
        }

        GameObject obj = Instantiate(pooledObject);
        obj.SetActive(false);
        gameObjects.Add(obj);
        return obj;
    }// Update is called once per frame
    void Update(){

    }
}
