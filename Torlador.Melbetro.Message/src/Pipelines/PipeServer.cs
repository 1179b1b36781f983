/*
 * Listens for TCP connections and reads newline-delimited messages from each one. StartListenAsync
 * binds and listens, then accepts sockets in the background. It wraps each socket in a send
 * channel named by its handle, hands the channel to the caller and sends the client a connected
 * message with that name. StartReceiveAsync runs a connection's read loop, which cuts the stream
 * into lines, parses each as a client message and passes it on. Login messages also map the
 * decrypted client id to the socket, and that mapping is cleared when the connection's reading
 * ends.
 */
using System;
using System.Buffers;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Containers;
using System.Net;
using System.Text.Json;

namespace Torlador.Melbetro.Message.Pipelines
{
    using Exception = System.Exception;
    public class PipeServer : IMessageServer
    {
        Action<Exception> _onError;
        public EndPoint EndPoint { get; private set; }

        public string ServerId { get; private set; }

        /// <summary>
        /// Maps the client id from each login's decrypted authorization code to its socket. TryAdd
        /// keeps the first socket when a client id logs in twice.
        /// </summary>
        private ConcurrentDictionary<string, Socket> _clientSockets = new ConcurrentDictionary<string, Socket>();

        public PipeServer(string serverId, int listenPort, Action<Exception> onError)
        {
            ServerId = serverId;
            // Listens on IPv4 loopback only, so clients must run on the same machine.
            EndPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), listenPort);
            _onError = onError;
        }

        public PipeServer(string serverId, IPAddress hostIp, int listenPort, Action<Exception> onError)
        {
            ServerId = serverId;
            EndPoint = new IPEndPoint(hostIp, listenPort);
            _onError = onError;
        }

        public PipeServer(string serverId, string host, int listenPort, Action<Exception> onError)
        {
            ServerId = serverId;
            if (IPAddress.TryParse(host, out var ip))
            {
                EndPoint = new IPEndPoint(ip, listenPort);
            }
            else
            {
                // Kept as a DnsEndPoint, which StartListenAsync resolves when binding.
                EndPoint = new DnsEndPoint(host, listenPort);
            }
            _onError = onError;
        }

        public PipeServer(string serverId, DnsEndPoint dnsEndPoint, Action<Exception> onError)
        {
            ServerId = serverId;
            EndPoint = dnsEndPoint;
            _onError = onError;
        }

        public PipeServer(string serverId, IPEndPoint ipEndPoint, Action<Exception> onError)
        {
            ServerId = serverId;
            EndPoint = ipEndPoint;
            _onError = onError;
        }

        public async Task StartListenAsync(Action<IMessageSendChannel> onNewSocket, bool encypt)
        {
            var logger = ServicesContainer.GetService<ILogService>(LogService.Default);

            Socket _listenSocket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            // a host name is bound at its first address: a socket binds no DnsEndPoint
            _listenSocket.Bind(EndPoint is DnsEndPoint dns ? new IPEndPoint(Dns.GetHostAddresses(dns.Host)[0], dns.Port) : EndPoint);
            // Up to 120 pending connections can wait in the backlog.
            _listenSocket.Listen(120);
            Console.WriteLine($"{ServerId}>>>>>>>>>启动监听({EndPoint.ToString()})<<<<<<<<<<<<");

            // the accept loop runs on in the background: the start returns once the socket listens
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        var socket = await _listenSocket.AcceptAsync();
                        // The handle number is unique among open sockets and becomes the channel
                        // name the client is told about.
                        var key = socket.Handle.ToInt64().ToString();
                        var sendChannel = new PipeServerMessageSendChannel(ServerId, key, socket,
                            new MessageClientApplication { FromIp = socket.RemoteEndPoint!.ToString(), Name = "", AuthorizationCode = "" },
                            encypt);

                        // The channel is handed over before the connected message is sent, so a
                        // caller that registers it synchronously has it in place first.
                        onNewSocket(sendChannel);

                        MessageEntity msg = new MessageEntity(new ClientConnectedMessage
                        {
                            ChannelNameInServer = key,
                            Text = "连接成功"
                        }, MessageFromHostType.Server, BodyFormatType.Object);
                        await sendChannel.SendAsync(msg);
                    }
                    catch (Exception ex)
                    {
                        // An error for one connection is logged and the loop goes on to accept the
                        // next.
                        logger!.Error(ResultCodes.S500, ex.ToString());
                    }
                }
            });
        }

        /// <summary>
        /// The channel's Socket must be a Socket, as it is for channels this class creates. The
        /// task ends when that connection's reading ends.
        /// </summary>
        public async Task StartReceiveAsync(IMessageSendChannel channel, Action<MessageEntity> onReceice)
        {
            await Task.Run(async () =>
            {
                await ProcessLinesAsync((Socket)channel.Socket!, onReceice);
            });
        }

        /// <summary>
        /// Errors while reading go to the constructor's error callback. The finally step runs for a
        /// clean end and an error alike.
        /// </summary>
        private async Task ProcessLinesAsync(Socket socket, Action<MessageEntity> onMessage)
        {
            var stream = new NetworkStream(socket);
            var reader = System.IO.Pipelines.PipeReader.Create(stream);
            System.IO.Pipelines.ReadResult result;

            try
            {
                do
                {
                    result = await reader.ReadAsync();
                    var buffer = result.Buffer;
                    while (TryReadLine(ref buffer, out var line))
                    {
                        ProcessLine(line, socket, onMessage);
                    }
                    reader.AdvanceTo(buffer.Start, buffer.End);
                } while (!result.IsCompleted);
            }
            catch (Exception ex)
            {
                // a reset connection ends the reading here, not in the caller
                _onError?.Invoke(ex);
            }
            finally
            {
                await reader.CompleteAsync();
                // Every mapping to this socket is removed, whatever client id it was stored under;
                // ConcurrentDictionary allows removal while enumerating.
                foreach (var item in _clientSockets)
                {
                    if (item.Value == socket)
                    {
                        _clientSockets.TryRemove(item.Key, out _);
                    }
                }
                // The socket is closed here, so a channel holding it can no longer send.
                socket.Close();
            }
        }

        /// <summary>
        /// Cuts one line off the front of buffer. For the bytes "ab\r\ncd" it yields "ab" without
        /// the carriage return, leaves "cd" in buffer and returns true. A second call finds no
        /// newline, returns false and leaves "cd" for the next read. A bare newline yields an empty
        /// line and true.
        /// </summary>
        internal static bool TryReadLine(ref System.Buffers.ReadOnlySequence<byte> buffer, out System.Buffers.ReadOnlySequence<byte> line)
        {
            const byte delimiter = (byte)'\n';
            var position = buffer.PositionOf(delimiter);
            if (position is null)
            {
                line = default;
                return false;
            }

            line = buffer.Slice(0, position.Value);
            // The IsEmpty check keeps Slice from asking for a position before the start on an
            // empty line.
            if (!line.IsEmpty && line.Slice(line.Length - 1).FirstSpan[0] == (byte)'\r')
            {
                line = line.Slice(0, line.Length - 1);
            }
            // GetPosition(1, ...) steps past the newline itself.
            buffer = buffer.Slice(buffer.GetPosition(1, position.Value));
            return true;
        }

        /// <summary>
        /// Errors from parsing, decrypting or the callback are logged, and only this line is lost.
        /// A login line with no adapter service registered also ends in the catch and is not passed
        /// on.
        /// </summary>
        private void ProcessLine(in System.Buffers.ReadOnlySequence<byte> buffer, Socket socket, Action<MessageEntity> onMessage)
        {
            var logger = ServicesContainer.GetService<ILogService>(LogService.Default);
            var serverAdapterService = ServicesContainer.GetService<IMessageServerAdapterService>();

            try
            {
                var b = buffer.ToArray();
                var entity = MessageEntity.Parse(b, MessageFromHostType.Client);
                if (entity.ContentType == typeof(ClientLoginMessage).FullName)
                {
                    var body = entity.GetBody<ClientLoginMessage>();

                    var auth = serverAdapterService!.DecryptAuthorizationCode(body!.AuthorizationCode);
                    // The decrypted code must hold a "ClientId" entry.
                    _clientSockets.TryAdd(auth.Get<string>("ClientId"), socket);
                }
                onMessage(entity);
            }
            catch (Exception ex)
            {
                logger!.Error(ResultCodes.S507, ex.ToString());
            }
        }
    }
}
