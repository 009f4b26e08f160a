/*
 * Singleton with a ChangeState method whose body is empty.
 */
using UnityEngine;

public class LayoutManager : Singleton<LayoutManager>
{
    public void ChangeState(Enums.GameState CurrentState, Enums.GameState NewState)
    {
    }
}
