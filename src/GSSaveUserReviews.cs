/*
 * Sends a star rating and a trimmed review text to GameSparks as a "saveUserReviews" event, and
 * calls OnUserReviewSaved only when the reply has no errors.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;

public class GSSaveUserReviews
{    
    public static void SaveUserReviews(int ratingCount, string reviewMessage, Action OnUserReviewSaved)
    {
        new LogEventRequest()
            .SetEventKey("saveUserReviews")
            .SetEventAttribute("ratingCount", ratingCount)
            .SetEventAttribute("reviewMessage", reviewMessage.Trim())
            .Send((response) =>
           { 
               // On an error reply the callback is skipped, so callers cannot tell a failure from
               // a reply that never arrived.
               if (response.HasErrors)
               {
                   return;
               }

               if (OnUserReviewSaved != null)
                   OnUserReviewSaved();
           });
    }
}
