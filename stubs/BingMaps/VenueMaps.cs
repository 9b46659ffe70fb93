// Stands in for Bing.Maps.VenueMaps of the Bing Maps control (not served), the types the app's XAML type info names: plain declarations, they show no venue.
namespace Bing.Maps.VenueMaps
{
    public enum VenueEntityType
    {
        Unknown, AccessibleEntrance, AirportGroundTransportation, ATM, BabyChangingFacilities, Ballroom, BallroomDivision, Concourse,
        Display, ElevatedTrain, Floor, Footprint, Grass, Object, LondonUndergroundEntrance, ParkingArea, PublicArea, Railroad, Room,
        SecureArea, SecurityLine, Shop, ShopFood, SpecialArea, SpecialRoom, Subway, Terminal, Text, TicketVendingMachine, Transportation, VenuePatio,
    }

    public sealed class VenueManager { }

    public sealed class VenueFloorDataSource { }

    public sealed class VenueEntity { }

    public sealed class Floor { }

    public sealed class VenueAddress : MapAddress { }
}
