/*
 * Copies SDL events of chosen types into a queue that the caller drains later. Each instance takes
 * an ID, writes it into unmanaged memory, and passes that memory as the userdata of an SDL event
 * watch. The static DispatchEvent callback reads the ID back, finds the instance in a shared
 * dictionary under a lock, and forwards the event. Dispose removes the watch, the dictionary entry
 * and the memory block.
 */
using System;
using System.Collections.Generic;

using Brivizo.DotNet;
using Brivizo.SafeMarshal;
using SDL2;

namespace Brivizo
{
	internal class FNAEvent:IDisposable
	{

		public class Event
		{
			public readonly SDL.SDL_Event Evt;
			public Event(SDL.SDL_Event evt)
			{
				Evt = evt;
			}
		}

		static IDGenerator idGen=new IDGenerator();
		static Dictionary<IncrementalID,FNAEvent> eventListeners=new Dictionary<IncrementalID, FNAEvent>();
		static object eventLock=new object();

		/// <summary>
		/// Returns 0 without forwarding when the ID is no longer registered.
		/// </summary>
		static int DispatchEvent(IntPtr userdata,IntPtr evtPtr)
		{
			var id=(IncrementalID)SafeMarshal.Marshal.PtrToStructure(userdata,typeof(IncrementalID));
			FNAEvent listener;
			lock(eventLock)
			{
				if(!eventListeners.TryGetValue(id,out listener))
					return 0;
			}
			return listener.SDLEvent(userdata,evtPtr);
		}


		/// <summary>
		/// Held in a field so the delegate handed to SDL stays reachable while the watch is active.
		/// </summary>
		SDL.SDL_EventFilter sdlEventDelegate;
		IncrementalID sdlUserdata;
		IntPtr sdlUserdataPointer;

		SDL.SDL_EventType[] matchTypes;

		LockFreeQueue<Event> events;

		public FNAEvent(params SDL.SDL_EventType[] matchTypes)
		{
			this.matchTypes=matchTypes;

			events=new LockFreeQueue<Event>();

			this.sdlUserdata=idGen.GetID();
			lock(eventLock)
			{
				eventListeners[sdlUserdata]=this;
			};

			// Turns on delivery for each requested type.
			for(int i=0;i<matchTypes.Length;i++)
				SDL.SDL_EventState(matchTypes[i],1);

			this.sdlUserdataPointer=SafeMarshal.Marshal.AllocHGlobal(SafeMarshal.Marshal.SizeOf(this.sdlUserdata));
			SafeMarshal.Marshal.StructureToPtr(this.sdlUserdata,this.sdlUserdataPointer,false);

			this.sdlEventDelegate=DispatchEvent;
			SDL.SDL_AddEventWatch(this.sdlEventDelegate,this.sdlUserdataPointer);

		}

		int SDLEvent(IntPtr userdata,IntPtr evtPtr)
		{
			var evt=(SDL.SDL_Event)SafeMarshal.Marshal.PtrToStructure(evtPtr,typeof(SDL.SDL_Event));
			// A type listed twice enqueues the same event twice.
			foreach(var m in matchTypes)
				if(evt.type==m)
					events.Enqueue(new Event(evt));
			return 0;
		}

		public IEnumerable<Event> GetEvents()
		{
			// Runs until the queue is empty, so events added during enumeration are returned too.
			while(!events.IsEmpty)
			{
				var evt=events.Dequeue();
				yield return evt;
			}
		}

		bool disposed;

		#region IDisposable implementation

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(disposed)
				return;
			// The watch is removed before the userdata block is freed, because the callback reads
			// that block.
			SDL.SDL_DelEventWatch(this.sdlEventDelegate,this.sdlUserdataPointer);
			lock(eventLock)
			{
				eventListeners.Remove(sdlUserdata);
			}
			SafeMarshal.Marshal.FreeHGlobal(this.sdlUserdataPointer);
			disposed=true; 
		}
		#endregion
		~FNAEvent(){
			Dispose(false);
		}
	}
}
