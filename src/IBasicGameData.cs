using System.Collections.Generic;

/// <summary>
/// What the board needs to lay out a game: the draw count and the piles of each container,
/// indexed by column, row 0 at the bottom.
/// </summary>
public interface IBasicGameData
{
    int drawCount { get; }

    List<CardModel>[] this[ContainerType type] { get; }
}
