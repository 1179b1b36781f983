/*
 * Wraps a ClientWebSocket to connect to a URL with optional request headers, receive whole
 * messages as parsed entities and send signed messages. Connect builds the socket lazily and
 * retries, then reports the result through onOpen or the error callback. StartReceiveMessage loops
 * until the socket is gone, closed or aborted, joining fragments into one message before parsing.
 * Disconnect and receive errors set the socket reference to null, and the next Connect then builds
 * a new socket. The receive loop, sends and Disconnect all act on that one shared reference.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.WebSocket
{
    using Exception = System.Exception;
    /// <summary>
    /// 网络链接客户端
    /// </summary>
    public class WebSocketClient : IMessageClient
    {

        #region Properties
        /// <summary>
        /// WebSocket 客户端对象
        /// </summary>
        public ClientWebSocket Socket => wsClient;
        /// <summary>
        /// 客户端链接标识
        /// </summary>
        public string ClientApplicationId { get; private set; }

        /// <summary>
        /// 请求Url
        /// </summary>
        public string Uri { get; set; }

        /// <summary>
        /// 关闭状态
        /// </summary>
        public WebSocketCloseStatus? CloseStatus => wsClient?.CloseStatus;

        /// <summary>
        /// 当前状态
        /// </summary>
        public WebSocketState? State => wsClient?.State;
        #endregion
        #region Constructors
        /// <summary>
        /// No socket is created here; the headers are kept and applied to every socket CreateSocket
        /// builds.
        /// </summary>
        public WebSocketClient(string clientId, string uri, Action<Exception> onError, params KeyValuePair<string, string>[] headers)
        {
            this.ClientApplicationId = clientId;
            this.Uri = uri;
            _onError = onError;
            _Headers = headers;
        }
        #endregion
        #region Methods

        /// <summary>
        /// 链接和打开socket去向WebSocket服务端
        /// </summary>
        /// <param name="onOpen"></param>
        public async void Connect(Action<string> onOpen)
        {
            // Built on first use, or again after Disconnect or a receive error cleared the
            // reference.
            if (wsClient == null)
            {
                wsClient = CreateSocket();
            }
            // Only a socket that has never connected goes on. An Open, Connecting or Closed socket
            // makes Connect return without calling either callback.
            if (wsClient.State != WebSocketState.None)
            {
                return;
            }
            var logger = ServicesContainer.GetService<ILogService>(LogService.Default);
            // This makes up to five attempts. Setting i to 5 ends the loop after a success, but
            // the 1 s sleep still runs once. A failed ConnectAsync leaves the socket unusable, so
            // each retry uses a freshly built instance.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    await wsClient.ConnectAsync(new System.Uri(this.Uri), CancellationToken.None);
                    i = 5;
                }
                catch (Exception ex)
                {
                    logger.Error(ResultCodes.S514, ex.ToString());
                    _onError?.Invoke(ex);
                    // After five failures wsClient is a fresh socket in state None. The wait below
                    // therefore ends at once and the error callback reports the failed connection.
                    wsClient.Dispose();
                    wsClient = CreateSocket();
                }
                System.Threading.Thread.Sleep(1000);
            }

            // Runs after the retries to turn the final state into exactly one callback: onOpen
            // when the socket is Open, otherwise the error callback.
            await Task.Run(() =>
            {
                // Polls every 100 ms while a connect is still in progress.
                while (wsClient == null || wsClient.State == WebSocketState.Connecting)
                {
                    System.Threading.Thread.Sleep(100);
                }
                if (wsClient.State == WebSocketState.Open)
                {
                    if (onOpen != null)
                    {
                        onOpen("WebSocket链接成功,URL:" + this.Uri);
                    }
                }
                else
                {
                    _onError?.Invoke(new Exception("WebSocket链接失败,URL:" + this.Uri));
                }
            });
        }
        /// <summary>
        /// Each call returns a new socket that uses default credentials and carries every stored
        /// header.
        /// </summary>
        private ClientWebSocket CreateSocket()
        {
            var socket = new ClientWebSocket();
            socket.Options.UseDefaultCredentials = true;
            if (_Headers != null)
            {
                foreach (var header in _Headers)
                {
                    socket.Options.SetRequestHeader(header.Key, header.Value);
                }
            }
            return socket;
        }
        /// <summary>
        /// 中断链接
        /// </summary>
        /// <returns></returns>
        public async Task Disconnect(Action<string> onClosed)
        {
            // With no socket there is nothing to close, and onClosed is not called.
            if (this.wsClient == null)
            {
                return;
            }
            // An open socket is closed and released. A closed or aborted socket is only released,
            // without calling onClosed. In any other state, wsClient stays as it is.
            if (wsClient.State == WebSocketState.Open)
            {
                string desc = "客户端主动关闭链接";
                await wsClient.CloseAsync(WebSocketCloseStatus.NormalClosure, desc, CancellationToken.None);
                wsClient.Dispose();
                // Clearing the reference lets a later Connect build a new socket.
                wsClient = null;
                onClosed?.Invoke(desc);
            }
            else if (wsClient.State == WebSocketState.Closed || wsClient.State == WebSocketState.Aborted)
            {
                wsClient.Dispose();
                wsClient = null;
            }
        }

        /// <summary>
        /// 开始接收消息
        /// </summary>
        /// <param name="onMessage"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task StartReceiveMessage(Action<IMessageEntity> onMessage)
        {
            // Connect must have run first. A socket still in state None is refused with an
            // exception.
            if (wsClient.State == WebSocketState.None)
            {
                throw new Exception("未链接无法接收");
            }
            var logger = ServicesContainer.GetService<ILogService>(LogService.Default);
            // Each ReceiveAsync reads at most 4096 bytes. Pieces are collected until EndOfMessage
            // and the whole message is parsed once.
            var _bytes = new byte[4096];
            var receiveBuffer = new ArraySegment<byte>(_bytes);
            var messageBuffer = new List<byte>();
            Console.WriteLine("开始接收服务端消息");
            while (true)
            {
                // These states end the loop. The reference is also cleared by Disconnect or by a
                // receive error.
                if (wsClient == null || wsClient.State == WebSocketState.Closed || wsClient.State == WebSocketState.Aborted)
                {
                    break;
                }
                if (wsClient.State == WebSocketState.Connecting)
                {
                    // Waits in 200 ms steps for a connect still in progress.
                    Thread.Sleep(200);
                    continue;
                }
                WebSocketReceiveResult response = null;
                try
                {
                    response = await wsClient.ReceiveAsync(receiveBuffer, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    // On a receive failure the socket is disposed only when Aborted, but the
                    // reference is always cleared. The error is logged and reported, and response
                    // stays null, so the loop ends just below.
                    try
                    {
                        if (wsClient.State == WebSocketState.Aborted)
                        {
                            wsClient.Dispose();
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        wsClient = null;
                    }
                    logger.Error(ResultCodes.S515, ex.ToString());

                    _onError?.Invoke(ex);
                }
                if (response == null)
                {
                    break;
                }
                try
                {
                    // A received Close frame leaves the socket CloseReceived (or Closed if a close was
                    // already sent); the close reply is sent only in CloseReceived. Either way a Close
                    // frame is never parsed as a message.
                    if (response.MessageType == WebSocketMessageType.Close)
                    {
                        if (wsClient.State == WebSocketState.CloseReceived)
                        {
                            await wsClient.CloseAsync(WebSocketCloseStatus.NormalClosure, "收到服务端关闭消息", CancellationToken.None);
                        }
                        break;
                    }
                    // Without a handler, data frames are discarded and not buffered.
                    if (onMessage == null)
                    {
                        continue;
                    }
                    // A 10000-byte message could arrive as pieces of 4096, 4096 and 1808 bytes.
                    // Only the slice each call filled is appended, and parsing waits for the piece
                    // marked EndOfMessage.
                    messageBuffer.AddRange(receiveBuffer.Slice(0, response.Count));
                    if (!response.EndOfMessage)
                    {
                        continue;
                    }
                    var messageBytes = messageBuffer.ToArray();
                    // The buffer is emptied before parsing, so a parse error drops only that one
                    // message and the next message starts clean.
                    messageBuffer.Clear();
                    var entityOfMessage = MessageEntity.Parse(messageBytes, MessageFromHostType.Server);
                    // Every received entity is marked as coming from "Server", whatever the
                    // payload says.
                    entityOfMessage.FromIp = "Server";
                    onMessage(entityOfMessage);
                }
                catch (Exception ex)
                {
                    // Parse and handler errors are logged, and the loop keeps receiving.
                    logger.Error(ResultCodes.S516, ex.ToString());
                }
                //响应和重置接收缓冲区
                Array.Clear(_bytes, 0, _bytes.Length);
                response = null;
            }
            Console.WriteLine(">>>>>>>>>>>>>>>>>接收服务端消息结束<<<<<<<<<<<<<<<<<<");
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public async Task<SendMessageResult> SendMessage(IMessageEntity message)
        {
            // Sending is attempted only while the socket is Open; otherwise a failed result
            // describes the current state.
            if (wsClient.State == WebSocketState.Open)
            {
                var signatureService = ServicesContainer.GetService<IMessageSignatureService>();
                // Signing is optional and applies only when a signature service is registered.
                if (signatureService != null)
                {
                    message.Signature = signatureService.GenerateSignature(message);
                }
                byte[] messageArray = message.GetBytes(false);

                // The whole message goes out as one Text frame. An exception from SendAsync is not
                // caught here and reaches the caller.
                await wsClient.SendAsync(new ArraySegment<byte>(messageArray, 0, messageArray.Length), WebSocketMessageType.Text, true, System.Threading.CancellationToken.None);
                // The console trace is awaited, so the result is returned only after it has been
                // written.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    Console.WriteLine($"\r\n{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Debug】【MsgHost日志】-【发送消息】" +
                        $"主机：{this.ClientApplicationId},\r\n {"".PadRight(50, ' ')}====>发送时间：{message.Time.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss fff")},消息ID：{message.MessageId}，回执：{message.Receipt}" +
                        $"\r\n {"".PadRight(50, ' ')}====>消息类型：{message.ContentType}\r\n {"".PadRight(50, ' ')}====>描述：{message.Title}\r\n");
                });

                return new SendMessageResult(true);
            }
            return new SendMessageResult(false, "链接状态（" + wsClient.State.ToString() + "）不是打开的。");
        }
        #endregion

        #region Members
        /// <summary>
        /// WebSocket使用的客户端
        /// </summary>
        private ClientWebSocket wsClient;
        /// <summary>
        /// 错误发生时的回调
        /// </summary>
        private Action<Exception> _onError;

        /// <summary>
        /// Request headers applied to each socket CreateSocket builds.
        /// </summary>
        private KeyValuePair<string, string>[] _Headers;
        #endregion


    }
}
