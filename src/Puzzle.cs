/*
 * Finds the shortest solution of a board by breadth-first search over the boards that
 * GetLegalMoves returns; the goal is the player block, index 0, reaching column 5 or more. Boards
 * leave the queue in order of move count, so the first goal board found needs the fewest moves.
 * Board IDs already queued are skipped, and each queued move links to the move it came from, which
 * is walked back to build the answer. One version finishes in a single call, and the other is a
 * coroutine that spreads the work over frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Puzzle {
    public static BoardSolution FindSolutionBFS( Board initial ) {
        Queue<BoardMove> moves = new Queue<BoardMove>( 1024 );

        moves.Enqueue(
            new BoardMove() {
                Board = initial,
                MoveCount = 0,
                PreviousMove = null,
                KnownBoards = new HashSet<Board>()
            }
        );

        // Keyed by board ID, so a board reached by two paths is expanded only once; the starting
        // board is not added.
        Dictionary<string, Board> knownBoards = new Dictionary<string, Board>();

        while( 0 != moves.Count ) {
            BoardMove move = moves.Dequeue();
            if( move.Board.Blocks[0].Column >= 5 ) {
                // Walking back pushes the goal first and the start last, so the start is on top: a
                // 3-move solution holds 4 boards, and popping begins at the start.
                Stack<Board> solutionBoard = new Stack<Board>( move.MoveCount );

                for( BoardMove walkBackMove = move; null != walkBackMove; walkBackMove = walkBackMove.PreviousMove ) {
                    solutionBoard.Push( walkBackMove.Board );
                }

                return new BoardSolution() {
                    MoveCount = move.MoveCount,
                    Moves = solutionBoard
                };
            }

            List<Board> remainingMoves = move.Board.GetLegalMoves();
            for( int i = 0; i < remainingMoves.Count; ++i ) {
                if( knownBoards.ContainsKey( remainingMoves[i].ID ) ) {
                    continue;
                }

                knownBoards.Add( remainingMoves[i].ID, remainingMoves[i] );

                moves.Enqueue(
                    new BoardMove() {
                        Board = remainingMoves[i],
                        MoveCount = move.MoveCount + 1,
                        PreviousMove = move
                    }
                );
            }
        }

        // Null once every reachable board has been expanded without reaching the goal.
        return null;
    }

    /// <summary>
    /// The same search spread across frames, yielding once a frame has searched for 0.3 s of real
    /// time.
    /// onSolve receives null when no solution exists.
    /// </summary>
    public static IEnumerator FindSolutionBFS_CRT( Board initial, Action<BoardSolution> onSolve ) {
        BoardSolution solution = null;

        Queue<BoardMove> moves = new Queue<BoardMove>( 1024 );
        moves.Enqueue(
            new BoardMove() {
                Board = initial,
                MoveCount = 0,
                PreviousMove = null,
                KnownBoards = new HashSet<Board>()
            }
        );

        Dictionary<string, Board> knownBoards = new Dictionary<string, Board>();

        float frameStart = Time.realtimeSinceStartup;
        while( 0 != moves.Count ) {
            BoardMove move = moves.Dequeue();
            if( move.Board.Blocks[0].Column >= 5 ) {
                Stack<Board> solutionBoard = new Stack<Board>( move.MoveCount );

                for( BoardMove walkBackMove = move; null != walkBackMove; walkBackMove = walkBackMove.PreviousMove ) {
                    solutionBoard.Push( walkBackMove.Board );
                }

                solution = new BoardSolution() {
                    MoveCount = move.MoveCount,
                    Moves = solutionBoard
                };
                // Leaves the loop, so onSolve is called once, as it is when the queue runs out.
                break;
            }

            List<Board> remainingMoves = move.Board.GetLegalMoves();
            for( int i = 0; i < remainingMoves.Count; ++i ) {
                if( knownBoards.ContainsKey( remainingMoves[i].ID ) ) {
                    continue;
                }

                knownBoards.Add( remainingMoves[i].ID, remainingMoves[i] );

                moves.Enqueue(
                    new BoardMove() {
                        Board = remainingMoves[i],
                        MoveCount = move.MoveCount + 1,
                        PreviousMove = move
                    }
                );
            }

			// Real time, since frame time only advances between yields.
            if( 0.3f <= Time.realtimeSinceStartup - frameStart ) {
                // With the 0.3 s budget, a search needing about 1 s of work spans around four
                // frames.
                yield return null;
                frameStart = Time.realtimeSinceStartup;
            }
        }

        // Called on the frame the search ends, so callers get no result on the frame they start
        // it.
        onSolve( solution );
    }
}
