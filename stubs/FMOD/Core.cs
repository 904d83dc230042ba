// Stand-in for the FMOD low-level API (namespace FMOD, version 1.10), of which the game only names the result
// codes and the vector and 3D attribute structs. There is no sound
// device here: nothing is heard, the studio stand-in (Studio.cs) only keeps state.
namespace FMOD
{
    /// <summary>What every FMOD call returns.</summary>
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
        ERR_EVENT_NOTFOUND
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    /// <summary>Where an event sounds from; the game sets only the position.</summary>
    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
    }
}
