/*
 * Holds a board, its move count, the previous move and known boards.
 */
using System.Collections.Generic;

public class BoardMove{
    public Board Board { get; set; }
    public int MoveCount { get; set; }
    public BoardMove PreviousMove { get; set; }
    public HashSet<Board> KnownBoards { get; set; }
}
