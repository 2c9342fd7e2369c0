/*
 * Checks MCommand framing. ConstructMessage must produce one exact byte sequence, and
 * DeConstructMessage must recover the version, type, format and payload from that output. Bad
 * input must come back as Status 0 instead of throwing.
 */
using MWinUtilsLib;
using Xunit;

namespace Tests
{
    public class MCommandTests
    {
        [Fact]
        public void ConstructMessageFramesThePayload()
        {
            byte[] message = MCommand.ConstructMessage(2, MCommand.MMessageType.DataPayload, MCommand.MMessagePayloadFormat.Binary, new byte[] { 0xAA, 0xBB });

            // The expected frame is pinned byte for byte, so any change to the layout fails here.
            Assert.Equal(new byte[] { 1, 2, 0, 5, 2, 1, 3, 0xAA, 0xBB, 0, 0x01, 0x04 }, message);
        }

        [Fact]
        public void DeConstructMessageParsesWhatConstructMessageMade()
        {
            byte[] message = MCommand.ConstructMessage(2, MCommand.MMessageType.ModuleCommand, MCommand.MMessagePayloadFormat.ASCII, new byte[] { 0x41, 0x42, 0x43 });

            MResponse response = MCommand.DeConstructMessage(message);

            Assert.Equal(1, response.Status);
            Assert.Equal(2, response.Version);
            Assert.Equal(MCommand.MMessagePayloadFormat.ASCII, response.MessagePayloadFormat);
            Assert.Equal(MCommand.MMessageType.ModuleCommand, response.MessageType);
            Assert.Equal(new byte[] { 0x41, 0x42, 0x43 }, response.Payload);
        }

        [Fact]
        public void DeConstructMessageRejectsShortBuffers()
        {
            // A nine-byte buffer is rejected outright.
            Assert.Equal(0, MCommand.DeConstructMessage(new byte[9]).Status);

            byte[] message = MCommand.ConstructMessage(1, MCommand.MMessageType.DataPayload, MCommand.MMessagePayloadFormat.ASCII, new byte[] { 0x41 });
            // Changing byte 3 of an otherwise valid frame must also give Status 0.
            message[3] = 5;
            Assert.Equal(0, MCommand.DeConstructMessage(message).Status);
        }
    }
}
