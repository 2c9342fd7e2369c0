/*
 * Builds and parses byte frames for controller messages. ConstructMessage lays out a fixed header:
 * two lead bytes, a big-endian length, the version, the payload format and the message type. It
 * then copies the payload and closes with three trailer bytes. DeConstructMessage reads the same
 * header back into an MResponse and copies out the payload. The length field counts the three
 * header bytes after it plus the payload, so both sides find the payload size as that length minus
 * 3.
 */
namespace MWinUtilsLib
{
    public class MResponse
    {
        public int Version;
        public int Length;
        public MCommand.MMessagePayloadFormat MessagePayloadFormat;
        public MCommand.MMessageType MessageType;
        public int Status;
        public byte[] Payload;
    }

    public class MCommand
    {


        /// <summary>
        /// Construct controller message from payload
        /// </summary>
        /// <param name="version"></param>
        /// <param name="messageType"></param>
        /// <param name="messagePayloadFormat"></param>
        /// <param name="payload"></param>
        /// <returns></returns>
        public static byte[] ConstructMessage(int version, MMessageType messageType, MMessagePayloadFormat messagePayloadFormat, byte[] payload )
        {
            // Ten bytes of framing surround the payload: seven header bytes and three trailer
            // bytes. Example: a 5-byte payload gives a 15-byte frame and a length field of 8.
            int messageLength = 10 + payload.Length;
            int pktLength = 3 + payload.Length;
            byte[] data = new byte[messageLength];
            
            data[0] = 1;
            data[1] = 2;
            // The length field holds 16 bits, with the high byte first.
            data[2] = (byte)(pktLength >> 8);
            data[3] = (byte)(pktLength & 0xFF);
            data[4] = (byte)version;
            data[5] = (byte)messagePayloadFormat;
            data[6] = (byte)messageType;

           for (int i= 0; i < payload.Length; i++)
            {
                data[7+i] = payload[i];
            }

            //add checksum and eof
            data[messageLength - 3] = 0;
            data[messageLength - 2] = 0x01;
            data[messageLength - 1] = 0x04;

            return data;
        }

        /// <summary>
        /// dotnet lib wants to create controller's response from byte stream.
        /// </summary>
        /// <param name="messageBuffer"></param>
        /// <returns></returns>
        public static MResponse DeConstructMessage(byte[] messageBuffer)
        {

            // Status stays 0 unless the buffer holds at least the 10 framing bytes and as many
            // bytes as the length field promises. Only then are the other fields filled.
            MResponse response = new MResponse();
            response.Status = 0;

            //header lenth is 7bytes + payload - high & low byte of length not counted
            if (messageBuffer.Length >= 10)
            {
                response.Length = messageBuffer[2] << 8;
                response.Length |= messageBuffer[3] & 0xFF;

                // Example: a length field of 8 needs a buffer of at least 15 bytes and yields a
                // 5-byte payload read from index 7. The lead bytes and the trailer are not
                // checked.
                if((response.Length >= 3) && (messageBuffer.Length >= (response.Length + 7)))
                {
                    response.Version = messageBuffer[4];
                    response.MessagePayloadFormat = (MMessagePayloadFormat) messageBuffer[5];
                    response.MessageType = (MMessageType)messageBuffer[6];

                    //Payload minus ( message ackumulator byte + Errr Count + EOF Byte)
                    int payLoadLength = response.Length - 3;
                    response.Payload = new byte[payLoadLength];
                    for(int i=0 ; i < payLoadLength; i++ )
                    {
                        response.Payload[i] = messageBuffer[7 + i];
                    }

                    response.Status = 1;
                }
                else
                {
                    response.Status = 0;
                }               
            }
            else
            {
                response.Status = 0;
            }

           
            return response;
        }


        public enum MMessagePayloadFormat
        {
            ASCII = 0,
            Binary = 0x01,
        }

        public enum MMessageType
        {
            ModuleCommand = 0x01,
            Reserved = 0x02,
            DataPayload = 0x03,
            ZigbeeCommand = 0x19,
            ControlCommand = 0x19,
        }

    }
}
