/*
 * The contract for components that apply one UpdateRequest to the scene.
 */
using Models;

namespace Managers{
    public interface IManager
    {
        void ConsumeUpdateRequest(UpdateRequest p_Request);
    }
}
