using System.Collections.Generic;
using UnityEngine;

public class GroundSpawer : MonoBehaviour{
    
    public Transform groundPoint;
    // array of object pull
    public ObjectPooler[] groundPooler; //one will be spawn on run time 
    public GameObject powerUps;
    /// <summary>
    /// storing width
    /// </summary>
    private float[] groundWidth;

    /// <summary>
    /// gap between every terrarrain
    /// </summary>
    public int minGap;
    public int maxGap;

    /// <summary>
    /// alter the level of terrain
    /// </summary>
    public int minY;
    public int maxY;
    /// <summary>
    /// count power up
    /// </summary>
    public List<GameObject> powerUpCollection;

    private float timer;
    private float powerUpDelay = 15f;

    private void OnEnable()
    {
        Actions.OnPowerEnd += RemovePowerUp;
    }

    private void OnDisable()
    {
        Actions.OnPowerEnd -= RemovePowerUp;
    }
    // spown terrain with camera
    // Getting width of the object pool
    void Start()
    {
        groundWidth = new float[groundPooler.Length];
        for(int i = 0; i < groundPooler.Length; i++){
            groundWidth[i] = groundPooler[i].pooledObject.GetComponent<BoxCollider2D>().size.x;
        }
    }

    // Update is called once per frame
    void Update(){
        //spawing ground
        timer += Time.deltaTime;
        if(transform.position.x < groundPoint.position.x){
            // randomly taking terrain from array 
            int random = Random.Range(0, groundPooler.Length);
            // calculate the distance to move across
            float distance = groundWidth[random] / 2;

            //gap
            float gap = Random.Range(minGap, maxGap);
            // rando place b/w y axis
            float randomY = Random.Range(minY,maxY);

            //transform the object pool when spawn it again
            transform.position = new Vector3(transform.position.x + (distance) + gap, transform.position.y + randomY, transform.position.z);
            
            if(timer > powerUpDelay && powerUpCollection.Count == 0 && random == 1){
                powerUpCollection.Add(Instantiate(powerUps, transform.position + new Vector3(0, 1, 0), transform.rotation));
                timer = 0;
            }
            // spawing terrain we gonna pull out of pool
            GameObject spawningGameObject = groundPooler[random].GetPooledGameobject();
            //postitng object
            spawningGameObject.transform.position = transform.position;
            //making objects
            spawningGameObject.SetActive(true);

            
            // transform the object pool when spawn it again
            transform.position = new Vector3(transform.position.x + (distance) + gap, transform.position.y - randomY, transform.position.z);

        }

    }

    private void RemovePowerUp()
    {
        powerUpCollection.Clear();
    }
}
