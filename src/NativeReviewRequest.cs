/*
 * Provides a static RequestReview entry point and a parameterless constructor.
 */
using UnityEngine;

public class NativeReviewRequest
{
    public NativeReviewRequest()
    {

    }

    public static void RequestReview()
    {
    }
}
