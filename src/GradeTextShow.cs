/*
 * Instance wrapper that lets scene events call the static GlobalVariable.GradeTextSet.
 */
using UnityEngine;

public class GradeTextShow : MonoBehaviour
{
    public void GradeTextSet()
    {
        GlobalVariable.GradeTextSet();
    }
}
