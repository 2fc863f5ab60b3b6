/*
 * Component marking an attachment point for one car part category.
 */
using UnityEngine;

public class CarPartAttachPoint : MonoBehaviour
{
    [SerializeField] CarPartCategory partCategory;
	
    public CarPartCategory PartCategory => partCategory; 
}
