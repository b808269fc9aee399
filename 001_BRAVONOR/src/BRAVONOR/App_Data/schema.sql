-- Schema of the program (MariaDB, utf8mb4). Loaded by services.sh.

-- == issue 2: build ==

-- == issue 3: visitor side ==

-- == issue 4: visitor chat ==

-- == issue 5: agent console ==

-- == issue 6: files ==

-- == issue 7: dial tasks and APIs ==

-- == issue 8: IM ==
