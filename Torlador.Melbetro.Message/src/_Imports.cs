global using System.Diagnostics;
global using Torlador.Melbetro;
global using Torlador.Melbetro.Core;
global using Torlador.Melbetro.Containers;
global using Torlador.Melbetro.Message.Http;
global using Microsoft.Extensions.Hosting;
global using System;
global using System.Collections.Concurrent;
global using System.Collections.Generic;
global using System.Linq;
global using System.Text;
global using System.Text.Json;
global using System.Threading;
global using System.Threading.Channels;
global using System.Threading.Tasks;
global using System.Security;
global using Torlador.Melbetro.Message.Pipelines;
global using Torlador.Melbetro.Message.WebSocket;
global using System.Collections;
global using Torlador.Melbetro.Helpers;
global using Torlador.Melbetro.Message;


global using Torlador.Melbetro.Attributes;
global using System.Diagnostics.CodeAnalysis;
