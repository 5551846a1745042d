/*
 * Game-state contract where cards are read and written by single position, by column list, or by
 * whole container type.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IBasicGameData 
{
    int containerCount { get; }
    int drawCount { get; set; }
    CardModel this[CardPosition position] { get; set; }
    List<CardModel> this[ColumnPosition position] { get; set; }
    List<CardModel>[] this[ContainerType containerType] { get; set;}

    CardPosition GetCardPositionById(int id);
}
