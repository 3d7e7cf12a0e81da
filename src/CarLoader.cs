/*
 * Instantiates the car prefab for GameData.ActualCarIndex: 0, 1 and 2 map to car1, car2 and car3,
 * and any other value, negatives included, maps to car4. Awake keeps the first instance as the
 * static Instance.
 */
using UnityEngine;

public class CarLoader : MonoBehaviour
{
    public static CarLoader Instance { get; private set; }
    public GameObject car1;
    public GameObject car2;
    public GameObject car3;
    public GameObject car4;
    private void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public GameObject GetCar() 
    {
        int actualCarIndex = GameData.ActualCarIndex;

        GameObject car = null;

        switch (actualCarIndex)
        {
            case 0:
                car = Instantiate(car1);
                break;
            case 1:
                car = Instantiate(car2);
                break;
            case 2:
                car = Instantiate(car3);
                break;
            default:
                car = Instantiate(car4);
                break;
        }
        return car;
    }
}
