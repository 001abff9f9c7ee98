/*
 * Provides a static Request method whose body is empty, so calling it does nothing.
 */
using UnityEngine;

public class IOSReviewRequest : MonoBehaviour
{
        public static void Request() {
        }
}
