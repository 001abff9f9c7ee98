/*
 * Interface for handling an incoming GameSparks script message as a response.
 */
using GameSparks.Api.Messages;

namespace BRADADEX.WebService {
    public interface IResponse {
        void HandleResponse(ScriptMessage message);
    }
}
