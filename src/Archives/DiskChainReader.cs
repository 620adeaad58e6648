/*
 * Reads a VirtualBox settings XML file and flattens its hard-disk trees into a list of DiskEntry
 * records, each pointing at its parent by list index. LoadDiskChain takes the file path from a
 * native byte buffer and picks the first XML layout that has HardDisk nodes. It then walks each
 * top-level disk with LoadImageDisk or LoadMediaDisk, which recurse into the child disk, so a
 * parent is always added before its child. DiskSelectDialog relies on that order to build its
 * tree. Any failure, thrown or reported by a helper, ends the whole load with false.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Archives
{
    class DiskChainReader
    {
        /// <summary>
        /// Returns true only if every disk under the chosen layout was loaded; pVdiList can be
        /// partly filled when it returns false.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool LoadDiskChain(Buffers.BytePointer pDir, List<DiskChainReader.DiskEntry> pVdiList)
        {
            try
            {
                long llLen = 0;
                if (App.Bytes.ByteSearch.TryGetImageSize(pDir, ref llLen) == 0)
                {
                    return false;
                }

                // Rejects anything for which TryGetImageSize reports more than 1048576, before any
                // XML is parsed.
                if (llLen > 1048576)
                {
                    return false;
                }

                Buffers.NativeString pPath = new Buffers.NativeString();
                App.Bytes.ByteSearch.AssignBytes(ref pPath, pDir);
                String hstrXml = pPath.ToText();

                XmlDocument XDoc = new XmlDocument();
                // With no resolver, XmlDocument does not fetch external DTDs or entities
                // referenced by the file.
                XDoc.XmlResolver = null;
                XDoc.Load(hstrXml);
                XmlElement XRoot = XDoc.DocumentElement;
                XmlNamespaceManager XMgr = new XmlNamespaceManager(XDoc.NameTable);
                // Every XPath step below uses this vb prefix, so nodes in another namespace are
                // never matched.
                XMgr.AddNamespace("vb", "http://www.innotek.de/VirtualBox-settings");
                XmlNodeList XNodes = XRoot.SelectNodes("/vb:VirtualBox/vb:Global/vb:DiskRegistry/vb:HardDisks/vb:HardDisk", XMgr);

                // ulParentIndex here only selects the walker: 0 means the DiskRegistry layout read
                // by LoadImageDisk, and 1 means a MediaRegistry layout read by LoadMediaDisk.
                // Layouts are tried as Global/DiskRegistry, Global/MediaRegistry, then
                // Machine/MediaRegistry.
                uint ulParentIndex;
                if (XNodes.Count != 0)
                {
                    ulParentIndex = 0;
                }
                else
                {
                    XNodes = XRoot.SelectNodes("/vb:VirtualBox/vb:Global/vb:MediaRegistry/vb:HardDisks/vb:HardDisk", XMgr);
                    if (XNodes.Count != 0)
                    {
                        ulParentIndex = 1;
                    }
                    else
                    {
                        XNodes = XRoot.SelectNodes("/vb:VirtualBox/vb:Machine/vb:MediaRegistry/vb:HardDisks/vb:HardDisk", XMgr);
                        if (XNodes.Count != 0)
                        {
                            ulParentIndex = 1;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                foreach (XmlNode pXNode in XNodes)
                {
                    if (ulParentIndex == 0)
                    {
                        // uint.MaxValue marks a top-level disk with no parent; DiskSelectDialog
                        // puts such entries at the tree root.
                        if (!DiskChainReader.LoadImageDisk((pXNode as XmlElement), XMgr, ref pPath, pVdiList, uint.MaxValue))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!DiskChainReader.LoadMediaDisk((pXNode as XmlElement), XMgr, ref pPath, pVdiList, uint.MaxValue))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static bool LoadImageDisk(XmlElement pElement, XmlNamespaceManager XMgr, ref Buffers.NativeString pParentPath, List<DiskChainReader.DiskEntry> pVdiList, uint ulParentIndex)
        {
            try
            {
                XmlElement XInnerElement = pElement.SelectSingleNode("vb:VirtualDiskImage", XMgr) as XmlElement;
                if (XInnerElement == null)
                {
                    return false;
                }

                string sFilePath = XInnerElement.Attributes["filePath"].InnerText;
                // When PlatformKind is 0, forward slashes become backslashes, so "a/b.vdi" turns
                // into "a\b.vdi".
                if (Buffers.NativeString.PlatformKind == 0)
                {
                    sFilePath = sFilePath.Replace("/", "\\");
                }

                // The count before Add is the index the new entry gets; it is passed to the child
                // as its parent index.
                uint ulThisIndex = (uint)(pVdiList.Count);

                DiskChainReader.DiskEntry pVdi = new DiskChainReader.DiskEntry();
                pVdiList.Add(pVdi);
                Buffers.NativeString pVdiPath = new Buffers.NativeString(sFilePath, Buffers.NativeString.EncodingKind);
                Buffers.StringBuffer pProperty = new Buffers.StringBuffer(260);
                Buffers.StringBuffer pmIdName = new Buffers.StringBuffer();
                // pmIdName is set over the entry's 260-unit diskId buffer, which DiskSelectDialog
                // later reads back as the text shown for the disk.
                App.Bytes.ByteSearch.InitBuffer(ref pmIdName, pVdi.diskId, 0, 260);
                // pParentPath is the settings file's own path, passed unchanged at every depth;
                // each ByteSearch call that returns 0 ends the load with false.
                if (App.Bytes.ByteSearch.ResolveRelativePath(ref pVdiPath, ref pParentPath, ref pProperty, ref pmIdName) == 0)
                {
                    return false;
                }

                if (App.Bytes.ByteSearch.TryAppendNul(ref pmIdName) == 0)
                {
                    return false;
                }

                pVdi.ParentIndex = ulParentIndex;

                XmlElement XChildInnerElement = pElement.SelectSingleNode("vb:DiffHardDisk", XMgr) as XmlElement;
                if (XChildInnerElement == null)
                {
                    return true;
                }

                // Only the first DiffHardDisk child is followed. Example: a base disk with one
                // diff gives entry 0 with parent uint.MaxValue and entry 1 with parent 0.
                return DiskChainReader.LoadImageDisk(XChildInnerElement, XMgr, ref pParentPath, pVdiList, ulThisIndex);
            }
            catch (Exception)
            {
                return false;
            }
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static bool LoadMediaDisk(XmlElement pElement, XmlNamespaceManager XMgr, ref Buffers.NativeString pParentDir, List<DiskChainReader.DiskEntry> pVdiList, uint ulParentIndex)
        {
            try
            {
                string sLocation = pElement.Attributes["location"].InnerText;
                if (Buffers.NativeString.PlatformKind == 0)
                {
                    sLocation = sLocation.Replace("/", "\\");
                }

                uint ulThisIndex = (uint)(pVdiList.Count);

                DiskChainReader.DiskEntry pVdi = new DiskChainReader.DiskEntry();
                pVdiList.Add(pVdi);
                Buffers.NativeString pVdiPath = new Buffers.NativeString(sLocation, Buffers.NativeString.EncodingKind);
                Buffers.StringBuffer pProperty = new Buffers.StringBuffer(260);
                Buffers.StringBuffer pmIdName = new Buffers.StringBuffer();
                App.Bytes.ByteSearch.InitBuffer(ref pmIdName, pVdi.diskId, 0, 260);
                if (App.Bytes.ByteSearch.ResolveRelativePath(ref pVdiPath, ref pParentDir, ref pProperty, ref pmIdName) == 0)
                {
                    return false;
                }

                if (App.Bytes.ByteSearch.TryAppendNul(ref pmIdName) == 0)
                {
                    return false;
                }

                pVdi.ParentIndex = ulParentIndex;

                XmlElement XChildElement = pElement.SelectSingleNode("vb:HardDisk", XMgr) as XmlElement;
                if (XChildElement == null)
                {
                    return true;
                }

                // Nested HardDisk elements are followed the same way, so a chain of three that
                // starts the list gets parents uint.MaxValue, 0 and 1.
                return DiskChainReader.LoadMediaDisk(XChildElement, XMgr, ref pParentDir, pVdiList, ulThisIndex);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// One disk in the flattened tree: ParentIndex is an index into the same list, or
        /// uint.MaxValue for a root. diskId is filled during loading and shown as the disk's text
        /// by DiskSelectDialog.
        /// </summary>
        public class DiskEntry
        {
            public uint ParentIndex;
            public Buffers.BufferPointer diskId = new Buffers.BufferPointer(260U);
        }
    }
}
