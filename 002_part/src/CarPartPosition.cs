/*
 * Data record: id, part category and 2D coordinates of one attachment spot.
 */
using UnityEngine;

public class CarPartPosition
{
    public int Id { get; set; }
    
    public CarPartCategory Category { get; set; }
    
    public Vector2 Coords { get; set; }
}
