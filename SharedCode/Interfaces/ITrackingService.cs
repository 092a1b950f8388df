/*
 * Records tracking events, optionally tied to an email and hid, records errors by event name, and
 * offers an Exit call.
 */
namespace SharedCode.Interfaces
{
    public interface ITrackingService
    {
        bool TrackEvent( string section, string bereichslabels );
        void TrackError( string errorEventName );
        bool TrackEventForUser( string section, string bereichslabels, string email, string hid );
        void Exit();
    }
}
