/*
 * Checks that protobuf Envelope messages survive a round trip through bytes. Three envelopes each
 * carry a different oneof payload: a client hello, a room snapshot with repeated members, and a
 * bomb state with double and float fields. Each is serialized with ToByteArray, parsed back with
 * Envelope.Parser, and compared by value equality and by payload case.
 */
using CallaDex.Network.Proto;
using Google.Protobuf;
using Xunit;

namespace CallaDex.Tests.Network
{
    public class ProtocolTests
    {
        [Fact]
        public void EnvelopePayloadsSurviveTheWire()
        {
            // Pins the count of message types in the generated descriptor at 144, so adding or
            // removing a message type fails this test until the number is updated.
            Assert.Equal(144, DravivanReflection.Descriptor.MessageTypes.Count);

            var hello = new Envelope { Seq = 1, ClientHello = new ClientHello { ProtocolVersion = 1, DisplayName = "Ada", RoomCode = "ABCDEF" } };
            var snapshot = new RoomSnapshot { RoomCode = "ABCDEF", Version = 3 };
            snapshot.Members.Add(new RoomMember { ClientId = 1, Seat = 0, Host = true, DisplayName = "Ada" });
            snapshot.Members.Add(new RoomMember { ClientId = 2, Seat = 1, Ready = true, DisplayName = "Bo" });
            var room = new Envelope { Seq = 2, RoomSnapshot = snapshot };
            var bombs = new BombsState { Version = 4 };
            bombs.Bombs.Add(new BombState { InstanceId = 9, LitAt = 1.5, ExplodeAt = 4.5, X = 2f });
            var bomb = new Envelope { Seq = 3, BombsState = bombs };

            foreach (var sent in new[] { hello, room, bomb })
            {
                var received = Envelope.Parser.ParseFrom(sent.ToByteArray());
                Assert.Equal(sent, received);
                Assert.Equal(sent.PayloadCase, received.PayloadCase);
            }
            Assert.Equal(Envelope.PayloadOneofCase.RoomSnapshot, Envelope.Parser.ParseFrom(room.ToByteArray()).PayloadCase);
            Assert.Equal("Bo", Envelope.Parser.ParseFrom(room.ToByteArray()).RoomSnapshot.Members[1].DisplayName);
        }
    }
}
