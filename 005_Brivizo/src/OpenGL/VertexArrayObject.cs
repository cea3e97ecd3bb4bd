/*
 * Emulates a vertex array object by running each buffer bind and attribute setup at once and also
 * recording it as a closure in calls, so that Bind can replay the same sequence later. Bind resets
 * the tracked array buffer and attribute list, binds the stored element buffer, then replays the
 * closures. Unbind then uses what that replay tracked to unbind buffers and disable attributes.
 * Attributes given by name are looked up on the static CurrentProgram when recorded and again on
 * every replay, so the program that is current at Bind time decides their locations.
 */
using System;
using System.Collections.Generic;
using Brivizo.OpenGL.WebGL;
using Brivizo.Vertices;
namespace Brivizo.OpenGL
{
    public class VertexArrayObject
    {
        /// <summary>
        /// This is shared by every instance. Create sets it only when it is given a program.
        /// </summary>
        static ShaderProgram prog;
        public static ShaderProgram CurrentProgram { get { return prog; } set { prog = value; } }
        /// <summary>
        /// The last array buffer bound, either directly or during replay. A repeated bind of the
        /// same buffer is neither issued nor recorded a second time.
        /// </summary>
        GLBuffer curArrayBuffer;
        /// <summary>
        /// The element buffer is not kept in calls. Only the latest one is stored, and it is bound
        /// at the start of each Bind.
        /// </summary>
        GLBuffer elementBuffer;
        List<Action> calls;
        /// <summary>
        /// Locations enabled since the last Bind, which Unbind disables.
        /// </summary>
        List<GLAttributeLocation> attribs;
        public VertexArrayObject()
        {
            calls = new List<Action>();
            attribs = new List<GLAttributeLocation>();
            // With no argument, CurrentProgram keeps whatever value it already had.
            Create();
        }

        void Create(ShaderProgram program = null)
        {
            CurrentProgram = program ?? CurrentProgram;
        }
        public void Bind()
        {
            // Both are cleared so that the replay below rebuilds them. Without the clear, attribs
            // would gain duplicate entries on every Bind.
            attribs.Clear();
            curArrayBuffer = null;
            // The element buffer is bound before replay, so the recorded calls run with it already
            // in place.
            if (elementBuffer != null)
            {
                GL.BindBuffer(GL.ELEMENT_ARRAY_BUFFER, elementBuffer);
            }
            foreach (var v in calls)
            {
                v();
            }
        }
        public void Unbind()
        {

            if (elementBuffer != null)
            {
                GL.BindBuffer(GL.ELEMENT_ARRAY_BUFFER, null);
            }
            // Stays null unless a replayed call bound an array buffer.
            if (curArrayBuffer != null)
            {
                GL.BindBuffer(GL.ARRAY_BUFFER, null);
            }
            foreach (var at in attribs)
            {
                GL.DisableVertexAttribArray(at);
            }
        }
        void BindArrayBuffer(GLBuffer buffer)
        {
            // Only a change of buffer is recorded. Binding A, A, B records two replay steps.
            if (curArrayBuffer != buffer)
            {
                GL.BindBuffer(GL.ARRAY_BUFFER, buffer);
                calls.Add(() =>
                {
                    GL.BindBuffer(GL.ARRAY_BUFFER, buffer);
                    // Replay updates the tracker, so Unbind knows an array buffer was bound.
                    curArrayBuffer = buffer;
                });
                curArrayBuffer = buffer;
            }
        }
        void BindElementBuffer(GLBuffer buffer)
        {
            elementBuffer = buffer;
            GL.BindBuffer(GL.ELEMENT_ARRAY_BUFFER, buffer);
        }
        public void BindBuffer(BufferTarget target, GLBuffer buffer)
        {
            BindBuffer((int)target, buffer);
        }
        public void BindBuffer(int target, GLBuffer buffer)
        {
            if (target == GL.ARRAY_BUFFER)
            {
                BindArrayBuffer(buffer);
                return;
            }
            if (target == GL.ELEMENT_ARRAY_BUFFER)
            {
                BindElementBuffer(buffer);
                return;
            }
            // Only ARRAY_BUFFER and ELEMENT_ARRAY_BUFFER are handled. Any other target throws.
            throw new NotImplementedException("Cannot bind buffer with target " + target.ToStringInvariant() + " inside VAO polyfill");
        }
        public void EnableVertexAttribArray(ShaderParamLocation loc, int size, int type, bool normalized, int stride, int offset) {
            GL.VertexAttribPointer(loc, size, type, normalized, stride, offset);
            GL.EnableVertexAttribArray(loc);
            attribs.Add(loc);
            // The replay step reuses the same location object, regardless of the current program.
            calls.Add(() =>
            {
                GL.VertexAttribPointer(loc, size, type, normalized, stride, offset);
                GL.EnableVertexAttribArray(loc);
                attribs.Add(loc);
            });
        }
        public void EnableVertexAttribArray(string attrName, int size, int type, bool normalized, int stride, int offset)
        {
            // With no program, or a name the program does not report as valid, nothing is set up
            // now. The replay step below is still recorded and tries again on each Bind.
            if (CurrentProgram != null) {
                ShaderParameter par;
                ShaderParamLocation loc = null;
                if ((par = CurrentProgram.GetAttribute(attrName)).IsValid)
                {
                    loc = par.Location;
                }
                if (loc != null)
                {
                    GL.VertexAttribPointer(loc, size, type, normalized, stride, offset);
                    GL.EnableVertexAttribArray(loc);
                    attribs.Add(loc);
                }
                
            }
            calls.Add(() =>
            {
                if (CurrentProgram != null)
                {
                    ShaderParameter par;
                    ShaderParamLocation loc = null;
                    if ((par = CurrentProgram.GetAttribute(attrName)).IsValid)
                    {
                        loc = par.Location;
                    }
                    if (loc != null)
                    {
                        GL.VertexAttribPointer(loc, size, type, normalized, stride, offset);
                        GL.EnableVertexAttribArray(loc);
                        attribs.Add(loc);
                    }
                }
            });
        }
        public void EnableVertexAttribArray(VertexElement ele) {
            EnableVertexAttribArray(ele.Attribute, ele.ComponentCount, (int)ele.Type, ele.IsNormalized, ele.Stride, ele.Offset);
        }
        /// <summary>
        /// Elements are enabled in list order, and that order is also their replay order.
        /// </summary>
        public void EnableVertexAttribArray(Vertices.VertexSpec spec)
        {
            for(int i = 0;i < spec.Elements.Count;i++)
            {
                EnableVertexAttribArray(spec.Elements[i]);
            }
        }
    }
}
