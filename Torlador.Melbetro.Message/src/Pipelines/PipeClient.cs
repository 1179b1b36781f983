/*
 * Connects to a TCP endpoint as a client, reads newline-delimited messages from it and writes
 * messages back. Connect must succeed first: StartReceiveMessage returns at once on an unconnected
 * socket and SendMessage throws. Incoming bytes go through a PipeReader and are cut into lines by
 * PipeServer.TryReadLine. Each line is parsed as a server message and handed to the caller's
 * callback one at a time. Outgoing messages are signed when a signature service is registered,
 * then written under a lock shared by all sends.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Message;
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.Pipelines
{
    using Exception = System.Exception;
    public class PipeClient : IMessageClient
    {
        Action<Exception> _onError;

        EndPoint _endPoint;


        /// <summary>
        /// Reads whichever socket is current, and Connect may replace it, so the value follows the
        /// latest socket.
        /// </summary>
        public bool Connected => Socket!.Connected;

        public string? ClientApplicationId { get; private set; }

        /// <summary>
        /// Connect replaces this after each failed attempt, so a reference taken earlier may point
        /// at a disposed socket.
        /// </summary>
        public Socket Socket { get; private set; } = new Socket(SocketType.Stream, ProtocolType.Tcp);

        // sends on the socket one at a time, so two messages' bytes do not interleave
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Targets the IPv4 loopback address, so the server must listen on the same machine.
        /// </summary>
        public PipeClient(string clientId, int port, Action<Exception> onError)
        {
            ClientApplicationId = clientId;
            _onError = onError;
            _endPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), port);
        }

        public PipeClient(string clientId, DnsEndPoint dnsEndPoint, Action<Exception> onError)
        {
            ClientApplicationId = clientId;
            _onError = onError;
            _endPoint = dnsEndPoint;
        }

        public PipeClient(string clientId, IPEndPoint ipEndPoint, Action<Exception> onError)
        {
            ClientApplicationId = clientId;
            _onError = onError;
            _endPoint = ipEndPoint;
        }

        public PipeClient(string clientId, IPAddress serverIp, int port, Action<Exception> onError)
        {
            ClientApplicationId = clientId;
            _onError = onError;
            _endPoint = new IPEndPoint(serverIp, port);
        }

        public PipeClient(string clientId, string hostAddress, int port, Action<Exception> onError)
        {
            ClientApplicationId = clientId;
            _onError = onError;
            if (IPAddress.TryParse(hostAddress, out var ip))
            {
                _endPoint = new IPEndPoint(ip, port);
            }
            else
            {
                _endPoint = new DnsEndPoint(hostAddress, port);
            }
        }


        /// <summary>
        /// Blocks the calling thread until a connection is made, trying again every 100 ms with no
        /// limit on attempts. onOpen runs once after success, and the loop does nothing when
        /// already connected.
        /// </summary>
        public void Connect(Action<string>? onOpen)
        {
            var logger = ServicesContainer.GetService<ILogService>(LogService.Default);

            while (!Socket.Connected)
            {
                try
                {
                    Socket.Connect(_endPoint);
                }
                catch (Exception ex)
                {
                    logger!.Error(ResultCodes.S508, ex.ToString());
                    // A socket whose connect failed is disposed and replaced, so the next attempt
                    // starts on a new socket.
                    Socket.Dispose();
                    Socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
                }
                if (Socket.Connected == true)
                {
                    if (onOpen != null)
                        onOpen("连接成功");
                    break;
                }
                else
                    Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The returned task finishes only when the remote side ends the stream, so awaiting it
        /// holds the caller for the life of the connection. A read error surfaces at that await.
        /// </summary>
        public async Task StartReceiveMessage(Action<IMessageEntity> onMessage)
        {
            if (!Socket.Connected)
                return;
            await Task.Run(async () =>
            {
                var stream = new NetworkStream(Socket);
                var reader = System.IO.Pipelines.PipeReader.Create(stream);
                System.IO.Pipelines.ReadResult result;

                do
                {
                    result = await reader.ReadAsync();
                    var buffer = result.Buffer;
                    // Each complete line is parsed and handed on, and a trailing partial line
                    // stays in buffer.
                    while (PipeServer.TryReadLine(ref buffer, out var line))
                    {
                        ProcessLine(line, Socket, onMessage);
                    }
                    // Marks bytes consumed up to the first unread byte and examined to the end. An
                    // unfinished line is offered again with the next read, and ReadAsync waits for
                    // new data instead of returning the same bytes.
                    reader.AdvanceTo(buffer.Start, buffer.End);
                } while (!result.IsCompleted);

                await reader.CompleteAsync();
            });
        }

        /// <summary>
        /// Disconnect(true) lets the same socket be connected again, so Connect can be called
        /// later.
        /// </summary>
        public async Task Disconnect(Action<string>? onClosed)
        {
            await Task.Run(() =>
            {
                Socket.Disconnect(true);
                if (onClosed != null)
                    onClosed("已关闭链接");
            });
        }



        /// <summary>
        /// Returns a success result whenever writing does not throw. It says nothing of whether the
        /// server read or handled the message.
        /// </summary>
        public async Task<SendMessageResult> SendMessage(IMessageEntity message)
        {
            if (Socket == null || !Socket.Connected)
            {
                throw new Exception("请先执行Connect方法建立链接。");
            }
            var signService = ServicesContainer.GetService<IMessageSignatureService>();
            // The signature is set before the bytes are taken, so it travels with the message.
            if (signService != null)
                message.Signature = signService.GenerateSignature(message);

            await _sendLock.WaitAsync();
            try
            {
                // A new stream and writer are made for each send over the shared socket, and the
                // lock keeps two of them from writing at once.
                var stream = new NetworkStream(Socket);
                var writer = System.IO.Pipelines.PipeWriter.Create(stream);

                await writer.WriteAsync(message.GetBytes(false)); // 发送消息
                await writer.FlushAsync();
            }
            finally
            {
                _sendLock.Release();
            }
            return new SendMessageResult(true);
        }



        /// <summary>
        /// Parse or callback errors are logged and the line is dropped, so one bad line does not
        /// stop the read loop. The IMessageEntity handler passed in fits this MessageEntity
        /// parameter.
        /// </summary>
        private void ProcessLine(in System.Buffers.ReadOnlySequence<byte> buffer, Socket socket,
            Action<MessageEntity> onMessage)
        {
            var logger = ServicesContainer.GetService<ILogService>(LogService.Default);

            try
            {
                var b = buffer.ToArray();
                var entity = MessageEntity.Parse(b, MessageFromHostType.Server);
                entity.FromIp = socket.RemoteEndPoint!.ToString()!;
                onMessage(entity);
            }
            catch (Exception ex)
            {
                logger!.Error(ResultCodes.S509, ex.ToString());
            }
        }
    }
}
