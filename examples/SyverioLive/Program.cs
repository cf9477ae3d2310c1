// The host's part: builds the main scene, then runs the engine loop on the console until the program quits.
using System;
using CYTATOR.SyverioLive;
using UnityEngine.StandIn;

MainScene.Load();
Engine.Run(Console.In);
