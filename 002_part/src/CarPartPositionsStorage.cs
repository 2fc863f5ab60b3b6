/*
 * Maps integer keys to fixed attachment positions, each with a category and 2D coordinates, and
 * fetches them by key. Default wraps a built-in table. Other instances wrap whatever dictionary
 * they are given; it is stored by reference, not copied, so changes made through Positions reach
 * the caller's dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CarPartPositionsStorage
{
    /// <summary>
    /// Windows form one row at y -13, running from x -101.5 to 74.5 in 22-unit steps. Pipes sit at
    /// y -55 and are spaced 22 apart, from x 68 down to 2.
    /// </summary>
    private static readonly Dictionary<int, CarPartPosition> CarPartPositionsHardcoded = new Dictionary<int, CarPartPosition>
    {
        {1, new CarPartPosition {Id = 1, Category = CarPartCategory.Window, Coords = new Vector2(-101.5f, -13)}},
        {2, new CarPartPosition {Id = 2, Category = CarPartCategory.Window, Coords = new Vector2(-79.5f, -13)}},
        {3, new CarPartPosition {Id = 3, Category = CarPartCategory.Window, Coords = new Vector2(-57.5f, -13)}},
        {4, new CarPartPosition {Id = 4, Category = CarPartCategory.Window, Coords = new Vector2(-35.5f, -13)}},
        {5, new CarPartPosition {Id = 5, Category = CarPartCategory.Window, Coords = new Vector2(-13.5f, -13)}},
        {6, new CarPartPosition {Id = 6, Category = CarPartCategory.Window, Coords = new Vector2(8.5f, -13)}},
        {7, new CarPartPosition {Id = 7, Category = CarPartCategory.Window, Coords = new Vector2(30.5f, -13)}},
        {8, new CarPartPosition {Id = 8, Category = CarPartCategory.Window, Coords = new Vector2(52.5f, -13)}},
        {9, new CarPartPosition {Id = 9, Category = CarPartCategory.Window, Coords = new Vector2(74.5f, -13)}},
        {10, new CarPartPosition {Id = 10, Category = CarPartCategory.Step, Coords = new Vector2(99f, -58)}},
        {11, new CarPartPosition {Id = 11, Category = CarPartCategory.Pipe, Coords = new Vector2(68f, -55)}},
        {12, new CarPartPosition {Id = 12, Category = CarPartCategory.TopPipe, Coords = new Vector2(82, -34f)}},
        {13, new CarPartPosition {Id = 13, Category = CarPartCategory.BusWheels, Coords = new Vector2(132f, -51f)}},
        {15, new CarPartPosition {Id = 14, Category = CarPartCategory.Pipe, Coords = new Vector2(46f, -55f)}},
        {16, new CarPartPosition {Id = 15, Category = CarPartCategory.Pipe, Coords = new Vector2(24f, -55f)}},
        {17, new CarPartPosition {Id = 16, Category = CarPartCategory.Pipe, Coords = new Vector2(2f, -55f)}}
    };
    
    /// <summary>
    /// Holds the static table itself, so edits through Default.Positions change it for every user
    /// of Default.
    /// </summary>
    public static readonly CarPartPositionsStorage Default = new CarPartPositionsStorage(CarPartPositionsHardcoded);

    public CarPartPositionsStorage(Dictionary<int, CarPartPosition> positions)
    {
        Positions = positions;
    }

    public Dictionary<int, CarPartPosition> Positions { get; private set; }

    public CarPartPosition GetPosition(int id)
    {
        // An unknown key throws instead of returning null, and the message names the key.
        if (!Positions.TryGetValue(id, out var position))
        {
            throw new Exception($"Failed to get position ID: {id}");
        }

        return position;
    }
}
