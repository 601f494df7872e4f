/*
 * Detects conflicts between two file contents and resolves them iteratively, reporting the outcome
 * through a callback.
 */
using System;
using System.Collections;

public interface IConflictSolver
{
    bool HasConflict(string fileContent1, string fileContent2);
    IEnumerator SolveConflict(string fileContent1, string fileContent2, Action<string> onResult);
}
